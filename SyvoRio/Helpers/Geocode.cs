namespace SyvoRio.Helpers
{
    /// <summary>
    /// Places an address on the map: the coordinates of its postal code (table geocode) are
    /// written into the row of the table that the condition selects.
    /// </summary>
    public class Geocode
    {
        private readonly string fPostalCode;

        public Geocode(string address, string postalCode)
        {
            fPostalCode = postalCode;
        }

        public void Update(string user, string table, string where)
        {
            WebCommand cmd = new WebCommand();
            cmd.CommandText = "UPDATE " + table + " t JOIN geocode g ON g.code_postal = " + (fPostalCode ?? "").Replace(" ", "").ToUpperInvariant().ToSql()
                + " SET t.lattitude = g.lattitude, t.longitude = g.longitude WHERE t." + where;
            cmd.ExecuteNonQuery(null);
        }
    }
}
