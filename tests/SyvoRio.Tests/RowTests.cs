/*
 * Checks row objects without a database: validation errors as properties change,
 * BeginEdit/CancelEdit snapshots with dirty tracking, and the ToSql extensions that write values
 * as MySQL literals.
 */
using System.Linq;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using Xunit;

namespace SyvoRio.Tests;

public class RowTests
{
    [Fact]
    public void Validate_reports_a_missing_mandatory_value_and_a_too_long_one()
    {
        // A new row already reports DocumentId as missing, before any property is set.
        var row = new PersonneDocumentRow();
        Assert.True(row.HasErrors);
        Assert.Single(row.GetErrors("DocumentId").Cast<string>());

        row.DocumentId = "D1";
        // 256 characters is one past the 255 limit quoted in the message.
        row.PersonneId = new string('x', 256);
        Assert.Null(row.GetErrors("DocumentId"));
        Assert.Equal(string.Format(ErrorResources.ContentToLong, 255), row.GetErrors("PersonneId").Cast<string>().Single());

        row.PersonneId = "P1";
        Assert.False(row.HasErrors);
        // Setting values marks the freshly built row dirty.
        Assert.True(row.IsDirty);
    }

    [Fact]
    public void CancelEdit_restores_the_values_of_BeginEdit()
    {
        var row = new BaseRow { Code = "A", Description = "avant" };
        // IsDirty is cleared first, so the test can see CancelEdit return it to its value at
        // BeginEdit.
        row.IsDirty = false;
        var changed = new List<string>();
        row.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

        row.BeginEdit();
        // 46 characters is over Code's limit, so the row holds an error until the cancel.
        row.Code = new string('c', 46);
        row.Description = "après";
        Assert.True(row.HasErrors);
        row.CancelEdit();

        Assert.Equal("A", row.Code);
        Assert.Equal("avant", row.Description);
        Assert.False(row.IsDirty);
        Assert.False(row.HasErrors);
        // CancelEdit raises PropertyChanged with an empty name, the all-properties form.
        Assert.Contains("", changed);

        // A change made outside an edit stays. A second BeginEdit while editing keeps the first
        // snapshot, so one CancelEdit restores Code "A", and IsDirty stays true from the
        // Description change.
        row.Description = "modifiée";
        row.BeginEdit();
        row.Code = "B";
        row.BeginEdit();
        row.CancelEdit();
        Assert.Equal(("A", "modifiée"), (row.Code, row.Description));
        Assert.True(row.IsDirty);
    }

    [Fact]
    public void ToSql_writes_each_type_as_a_MySQL_literal()
    {
        // Quotes and backslashes are escaped with a backslash inside single quotes, and null of
        // each type writes NULL.
        Assert.Equal(@"'it\'s C:\\dir'", "it's C:\\dir".ToSql());
        Assert.Equal("NULL", ((string)null).ToSql());
        Assert.Equal("42", 42.ToSql());
        Assert.Equal("NULL", ((int?)null).ToSql());
        Assert.Equal("7", ((int?)7).ToSql());
        Assert.Equal("1", true.ToSql());
        Assert.Equal("NULL", ((bool?)null).ToSql());
        // Dates are written yyyy-MM-dd HH:mm:ss in quotes, decimal and float use a dot, Guids are
        // lowercase in quotes, and true is 1.
        Assert.Equal("'2024-03-05 14:07:09'", new DateTime(2024, 3, 5, 14, 7, 9).ToSql());
        Assert.Equal("NULL", ((DateTime?)null).ToSql());
        Assert.Equal("12.5", 12.5m.ToSql());
        Assert.Equal("0.25", ((float?)0.25f).ToSql());
        Assert.Equal("'6f9619ff-8b86-d011-b42d-00cf4fc964ff'", new Guid("6F9619FF-8B86-D011-B42D-00CF4FC964FF").ToSql());
        Assert.Equal("NULL", ((decimal?)null).ToSql<decimal?>());
    }
}
