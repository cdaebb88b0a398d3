/*
 * Runs the data layer against the test database that TestEnv.Ensure prepares. One test takes a
 * generated row through insert, load, update and delete. Another calls every generated row class's
 * static LoadAsync through reflection. A third checks how SQL errors and a refused token reach the
 * caller. TestEnv.Wait turns each callback-based call into a blocking one and throws
 * TimeoutException when the callback does not come in time.
 */
using System.Reflection;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using Xunit;

namespace SyvoRio.Tests;

public class PersistenceTests
{
    public PersistenceTests() => TestEnv.Ensure();

    [Fact]
    public void A_generated_row_is_inserted_loaded_updated_and_deleted_through_WebCommand()
    {
        var row = new BaseRow { BcId = 1, Code = "C'1\\", Description = "Première", Statut = 208 };
        TestEnv.Wait(done => row.SaveAsync(done));
        Assert.True(row.Id > 0);
        Assert.Equal(RowState.Inserted, row.RowState);
        Assert.False(row.IsDirty);
        // A second row with the same description makes the correlated count below come out at 2.
        var second = new BaseRow { BcId = 1, Code = "C2", Description = "Première", Statut = 208 };
        TestEnv.Wait(done => second.SaveAsync(done));

        // Sql gives only the FROM/WHERE tail, and the WHERE uses the alias t.
        var loaded = TestEnv.Wait<List<BaseRow>>(cb => BaseRow.LoadAsync(cb, new RowLoader<BaseRow> { Sql = " FROM " + BaseRow.TableName + " WHERE t.id = " + row.Id.ToSql() }));
        Assert.Equal("C'1\\", Assert.Single(loaded).Code);

        var counts = new Dictionary<int, int>();
        // The extra column after SelectClause is read at index FieldCount by Selector for each row
        // and stored by id. Both rows share the description "Première", so the count for row is 2.
        TestEnv.Wait<List<BaseRow>>(cb => BaseRow.LoadAsync(cb, new RowLoader<BaseRow>
        {
            Select = BaseRow.SelectClause + ", (SELECT COUNT(*) FROM base b WHERE b.description = t.description)",
            Sql = " FROM " + BaseRow.TableName + " WHERE t.bc_id = 1",
            Selector = (r, x) => counts[x.Id] = r.GetInt32(BaseRow.FieldCount)
        }));
        Assert.Equal(2, counts[row.Id]);

        // Only bc_id, description and statut come from the table, and they are equal for both
        // saved rows, so Distinct leaves a single result.
        var distinct = TestEnv.Wait<List<BaseRow>>(cb => BaseRow.LoadAsync(cb, new RowLoader<BaseRow>
        {
            Select = "SELECT t.bc_id,NULL,t.description,0,t.statut", Sql = " FROM " + BaseRow.TableName + " WHERE t.description = 'Première'", Distinct = true
        }));
        Assert.Single(distinct);

        loaded[0].Description = "Modifiée";
        TestEnv.Wait(done => loaded[0].SaveAsync(done));
        // Scalar reads the table directly, bypassing the row layer, so it confirms that the update
        // really reached the database.
        Assert.Equal("Modifiée", TestEnv.Scalar("SELECT description FROM base WHERE id = " + row.Id));

        TestEnv.Wait(done => loaded[0].DeleteAsync(done));
        Assert.Equal(RowState.Deleted, loaded[0].RowState);
        // COUNT comes back as a long, hence 0L.
        Assert.Equal(0L, TestEnv.Scalar("SELECT COUNT(*) FROM base WHERE id = " + row.Id));
    }

    [Fact]
    public void Every_generated_row_class_loads_from_the_schema()
    {
        var failed = new List<string>();
        // Row subclasses with a public SelectClause field count as generated classes. The floor of
        // 183 makes the test fail if the sweep finds fewer, and the message reports the actual
        // count.
        var types = typeof(Row).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Row)) && t.GetField("SelectClause") != null).ToList();
        Assert.True(types.Count >= 183, types.Count.ToString());
        foreach (var t in types)
        {
            // Looks up LoadAsync(Action<List<T>>, RowLoader<T>) built for this type. Types without
            // that exact signature are skipped.
            var load = t.GetMethod("LoadAsync", BindingFlags.Public | BindingFlags.Static, new[] { typeof(Action<>).MakeGenericType(typeof(List<>).MakeGenericType(t)), typeof(RowLoader<>).MakeGenericType(t) });
            if (load == null) continue;
            var tcs = new TaskCompletionSource<bool>();
            // Done is generic, so it is closed over t through reflection to get a callback of the
            // right delegate type.
            var cb = typeof(PersistenceTests).GetMethod(nameof(Done), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(t).Invoke(null, new object[] { tcs });
            load.Invoke(null, new[] { cb, null });
            // A type fails when its callback has not run within ten seconds. Names are collected
            // so that one assertion lists every failure.
            if (!tcs.Task.Wait(TimeSpan.FromSeconds(10))) failed.Add(t.Name);
        }
        Assert.Empty(failed);
    }

    /// <summary>
    /// Discards the loaded list and only signals that the load completed.
    /// </summary>
    static Action<List<T>> Done<T>(TaskCompletionSource<bool> tcs) => _ => tcs.TrySetResult(true);

    [Fact]
    public void A_SQL_error_and_a_refused_token_reach_the_caller_as_WebCommand_hands_them_on()
    {
        // ExecuteNonQuery and ExecuteReader hand the error on inside WebResult, and ReadResult
        // raises it as WebException. ExecuteScalar gives the callback null instead. LoadAsync
        // never calls back, so the two-second wait times out.
        Assert.Throws<System.Net.WebException>(() => TestEnv.Wait<WebResult<int>>(cb => new WebCommand { CommandText = "UPDATE no_such_table SET x = 1" }.ExecuteNonQuery(cb)).ReadResult());
        Assert.Null(TestEnv.Wait<WebResult<object>>(cb => new WebCommand { CommandText = "SELECT * FROM no_such_table" }.ExecuteScalar(cb)));
        Assert.Throws<System.Net.WebException>(() => TestEnv.Wait<WebResult<WebReader>>(cb => new WebCommand { CommandText = "SELECT * FROM no_such_table" }.ExecuteReader(cb)).ReadResult());
        Assert.Throws<TimeoutException>(() => TestEnv.Wait<List<BaseRow>>(cb => BaseRow.LoadAsync(cb, new RowLoader<BaseRow> { Sql = " FROM no_such_table t" }), 2));

        // The real token is restored in finally so that later tests keep a working session.
        var token = SessionToken.AccessToken;
        SessionToken.AccessToken = "not-issued";
        try
        {
            var result = TestEnv.Wait<WebResult<int>>(cb => new WebCommand { CommandText = "SELECT 1" }.ExecuteNonQuery(cb));
            // The refusal surfaces only when ReadResult is called, not when the callback runs.
            Assert.Throws<NotAuthorizedException>(() => result.ReadResult());
        }
        finally { SessionToken.AccessToken = token; }
    }
}
