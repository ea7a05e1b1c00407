/*
 * Checks the rules behind each lookup, grouped by lookup, plus answer format and database
 * failures. Theories repeat one setup across v1 POST, v1 GET and v2 GET to show that a rule holds
 * for every version and method. The cases cover several fields or repeated values matching any of
 * them, lists sorted by Sequence, 400 for missing, empty or incomplete input, and 404 when nothing
 * matches. They also cover the role lookup's source order and role union, XML versus JSON, and a
 * fixed 500 message when a table is gone. The source order is read from the EF Core SQL in the
 * factory's logs.
 */
using System.Net;
using Xunit;

namespace MDTWebAPI.Tests;

/// <summary>The rules the jobs rest on, grouped by lookup.</summary>
public class RuleTests : IDisposable
{
    /// <summary>
    /// A new instance per test gives each test its own database.
    /// </summary>
    private readonly ApiFactory _api = new();

    public void Dispose() => _api.Dispose();

    #region Computer lookup

    [Theory]
    [InlineData("POST", "api/v1/CSettings?SerialNumber=SN1&AssetTag=AT2")]
    [InlineData("GET", "api/v1/CSettings?SerialNumber=SN1&AssetTag=AT2")]
    [InlineData("GET", "api/v2/CSettings?SerialNumber=SN1&AssetTag=AT2")]
    public async Task ComputerLookup_SeveralFields_MatchAnyOfThem(string method, string url)
    {
        // SN1 matches row 1 by serial and AT2 matches row 2 by asset tag, while row 3 matches
        // neither. If the fields had to match together, the answer would be empty instead of PC1
        // and PC2.
        _api.Sql("INSERT INTO ComputerSettings (SerialNumber, AssetTag, ID, OSDComputerName) VALUES ('SN1', 'AT1', 1, 'PC1'), ('SN2', 'AT2', 2, 'PC2'), ('SN3', 'AT3', 3, 'PC3')");

        var (status, body) = await _api.SendAsync(method, url);

        Assert.Equal(HttpStatusCode.OK, status);
        // The assertion compares the list in order, not just its contents.
        Assert.Equal(["PC1", "PC2"], ApiFactory.Column(body, "osdComputerName"));
    }

    [Fact]
    public async Task ComputerLookup_TwoMacAddresses_BringTheRowsOfBothComputers()
    {
        _api.Sql("INSERT INTO ComputerSettings (MacAddress, ID, OSDComputerName) VALUES ('AA:AA', 1, 'PC1'), ('BB:BB', 2, 'PC2'), ('CC:CC', 3, 'PC3')");

        // The repeated MacAddress key carries two values, and each one selects its own row. CC:CC
        // stays out.
        var (status, body) = await _api.SendAsync("GET", "api/v2/CSettings?MacAddress=AA:AA&MacAddress=BB:BB");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(["PC1", "PC2"], ApiFactory.Column(body, "osdComputerName"));
    }

    [Theory]
    [InlineData("CApps", "ComputerApplications", "Applications")]
    [InlineData("CPackages", "ComputerPackages", "Packages")]
    public async Task ComputerLookup_ApplicationsAndPackages_ComeOrderedBySequence(string route, string table, string column)
    {
        // The rows go in with Sequence 3, 1, 2 under the same serial, so only sorting by Sequence
        // yields first, second, third. The table and column names come from InlineData.
        _api.Sql($"INSERT INTO {table} (SerialNumber, ID, Sequence, {column}) VALUES ('SN1', 1, 3, 'third'), ('SN1', 1, 1, 'first'), ('SN1', 1, 2, 'second')");

        var (status, body) = await _api.SendAsync("GET", $"api/v2/{route}?SerialNumber=SN1");

        Assert.Equal(HttpStatusCode.OK, status);
        // The JSON name is the column in lower case, for example Applications becomes
        // "applications".
        Assert.Equal(["first", "second", "third"], ApiFactory.Column(body, column.ToLowerInvariant()));
    }

    [Theory]
    [InlineData("POST", "api/v1/CSettings?SerialNumber=&Hostname=PC1")]
    [InlineData("GET", "api/v1/CSettings?SerialNumber=&Hostname=PC1")]
    [InlineData("GET", "api/v2/CSettings?SerialNumber=&Hostname=PC1")]
    public async Task ComputerLookup_NoUsableField_Is400(string method, string url)
    {
        var (status, _) = await _api.SendAsync(method, url);

        Assert.Equal(HttpStatusCode.BadRequest, status);
    }

    [Theory]
    [InlineData("POST", "api/v1/CSettings?SerialNumber=SN2")]
    [InlineData("GET", "api/v1/CSettings?SerialNumber=SN2")]
    [InlineData("GET", "api/v2/CSettings?SerialNumber=SN2")]
    public async Task ComputerLookup_NothingMatching_Is404(string method, string url)
    {
        // A row exists, so the 404 comes from a mismatch and not from an empty table.
        _api.Sql("INSERT INTO ComputerSettings (SerialNumber, ID) VALUES ('SN1', 1)");

        var (status, _) = await _api.SendAsync(method, url);

        Assert.Equal(HttpStatusCode.NotFound, status);
    }

    #endregion

    #region Location lookup

    [Theory]
    [InlineData("POST", "api/v1/Locations?DefaultGateway=10.0.0.1&DefaultGateway=10.0.1.1")]
    [InlineData("GET", "api/v2/Locations?DefaultGateway=10.0.0.1&DefaultGateway=10.0.1.1")]
    public async Task LocationLookup_TwoGateways_BringBothLocations(string method, string url)
    {
        // "Remote" is the decoy. The answer must list HQ then Branch, in that order.
        _api.Sql("INSERT INTO Locations (Location, DefaultGateway) VALUES ('HQ', '10.0.0.1'), ('Branch', '10.0.1.1'), ('Remote', '10.0.2.1')");

        var (status, body) = await _api.SendAsync(method, url);

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(["HQ", "Branch"], ApiFactory.Column(body, "location"));
    }

    [Theory]
    [InlineData("POST", "api/v1/Locations")]
    [InlineData("GET", "api/v2/Locations")]
    public async Task LocationLookup_NoDefaultGateway_Is400(string method, string url)
    {
        // With no query at all, a POST also sends an empty form.
        var (status, _) = await _api.SendAsync(method, url);

        Assert.Equal(HttpStatusCode.BadRequest, status);
    }

    #endregion

    #region Make/model lookup

    [Theory]
    [InlineData("POST", "api/v1/MMSettings?Make=Dell")]
    [InlineData("GET", "api/v2/MMSettings?Make=Dell")]
    public async Task MakeModelLookup_MakeWithoutModel_Is400(string method, string url)
    {
        // A Dell row with a NULL Model exists. A 400 instead of 200 shows that a Make without a
        // Model is refused rather than matched against that row.
        _api.Sql("INSERT INTO MakeModelSettings (Make, Model, ID) VALUES ('Dell', NULL, 1)");

        var (status, _) = await _api.SendAsync(method, url);

        Assert.Equal(HttpStatusCode.BadRequest, status);
    }

    #endregion

    #region Role lookup

    [Theory]
    [InlineData("POST", "api/v1/RSettings?Make=Dell&Model=Latitude&DefaultGateway=10.0.0.1&SerialNumber=SN1")]
    [InlineData("GET", "api/v1/RSettings?Make=Dell&Model=Latitude&DefaultGateway=10.0.0.1&SerialNumber=SN1")]
    public async Task RoleLookup_GathersTheRolesOfEachSourceInTheOrderGivenAndBringsTheirRows(string method, string url)
    {
        // The computer gives Office and Shared, the location gives Lab and Shared, and the
        // make/model gives Sales. "Unused" is referenced by no source.
        _api.Sql("INSERT INTO ComputerRoles (SerialNumber, ID, Sequence, Role) VALUES ('SN1', 1, 1, 'Office'), ('SN1', 1, 2, 'Shared');"
            + "INSERT INTO LocationRoles (Location, DefaultGateway, ID, Sequence, Role) VALUES ('HQ', '10.0.0.1', 1, 1, 'Lab'), ('HQ', '10.0.0.1', 1, 2, 'Shared');"
            + "INSERT INTO MakeModelRoles (Make, Model, ID, Sequence, Role) VALUES ('Dell', 'Latitude', 1, 1, 'Sales');"
            + "INSERT INTO RoleSettings (Role, ID) VALUES ('Office', 1), ('Lab', 2), ('Sales', 3), ('Shared', 4), ('Unused', 5)");

        var (status, body) = await _api.SendAsync(method, url);

        // Each log line maps to the first source table it names in quoted EF SQL, and other lines
        // are dropped. Exact list equality means every source is queried once: make/model first,
        // then location, then computer.
        string[] sources = ["MakeModelRoles", "LocationRoles", "ComputerRoles"];
        List<string> queried = _api.Logs.Select(line => sources.FirstOrDefault(table => line.Contains($"FROM \"{table}\""))).Where(table => table != null).ToList();
        Assert.Equal(sources, queried);
        Assert.Equal(HttpStatusCode.OK, status);
        // Order() makes the check ignore answer order. Shared appears once although two sources
        // give it, and Unused is absent.
        Assert.Equal(["Lab", "Office", "Sales", "Shared"], ApiFactory.Column(body, "role").Order());
    }

    [Theory]
    [InlineData("POST", "api/v1/RSettings?DefaultGateway=10.0.0.1&DefaultGateway=10.0.1.1")]
    [InlineData("GET", "api/v1/RSettings?DefaultGateway=10.0.0.1&DefaultGateway=10.0.1.1")]
    public async Task RoleLookup_TwoGateways_BringTheRolesOfBoth(string method, string url)
    {
        // Remote's gateway is not asked for, so its role must not appear.
        _api.Sql("INSERT INTO LocationRoles (Location, DefaultGateway, ID, Sequence, Role) VALUES ('HQ', '10.0.0.1', 1, 1, 'Lab'), ('Branch', '10.0.1.1', 2, 1, 'Branch'), ('Remote', '10.0.2.1', 3, 1, 'Remote');"
            + "INSERT INTO RoleSettings (Role, ID) VALUES ('Lab', 1), ('Branch', 2), ('Remote', 3)");

        var (status, body) = await _api.SendAsync(method, url);

        Assert.Equal(HttpStatusCode.OK, status);
        // Sorting the actual values makes the check about the set of roles only.
        Assert.Equal(["Branch", "Lab"], ApiFactory.Column(body, "role").Order());
    }

    [Theory]
    [InlineData("POST", "api/v1/RApps?Make=Dell")]
    [InlineData("GET", "api/v1/RApps?Model=Latitude")]
    [InlineData("POST", "api/v1/RApps?Hostname=PC1")]
    [InlineData("GET", "api/v1/RApps?SerialNumber=")]
    [InlineData("GET", "api/v2/RApps")]
    public async Task RoleLookup_MakeWithoutModelOrNoUsableInput_Is400(string method, string url)
    {
        // The data would satisfy Dell/Latitude, so every 400 below must come from the input
        // itself. The inputs are a Make alone, a Model alone, only a Hostname, an empty serial and
        // no query.
        _api.Sql("INSERT INTO MakeModelRoles (Make, Model, ID, Sequence, Role) VALUES ('Dell', 'Latitude', 1, 1, 'Sales');"
            + "INSERT INTO RoleApplications (Role, ID, Sequence, Applications) VALUES ('Sales', 1, 1, 'APP')");

        var (status, _) = await _api.SendAsync(method, url);

        Assert.Equal(HttpStatusCode.BadRequest, status);
    }

    #endregion

    #region Answers

    [Theory]
    [InlineData("application/xml", "<ArrayOfLocations")]
    [InlineData("*/*", "[{\"location\":\"HQ\"")]
    public async Task Answer_IsXmlWhenAskedForElseJson(string accept, string start)
    {
        // A single row is enough, because only the start of the body is checked.
        _api.Sql("INSERT INTO Locations (Location, DefaultGateway) VALUES ('HQ', '10.0.0.1')");

        var (status, body) = await _api.SendAsync("GET", "api/v2/Locations?DefaultGateway=10.0.0.1", accept);

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.StartsWith(start, body);
    }

    [Theory]
    [InlineData("POST", "api/v1/CSettings?SerialNumber=SN1", "ComputerSettings")]
    [InlineData("GET", "api/v1/CSettings?SerialNumber=SN1", "ComputerSettings")]
    [InlineData("GET", "api/v2/CSettings?SerialNumber=SN1", "ComputerSettings")]
    [InlineData("POST", "api/v1/Locations?DefaultGateway=10.0.0.1", "Locations")]
    [InlineData("GET", "api/v2/Locations?DefaultGateway=10.0.0.1", "Locations")]
    [InlineData("POST", "api/v1/MMSettings?Make=Dell&Model=Latitude", "MakeModelSettings")]
    [InlineData("GET", "api/v2/MMSettings?Make=Dell&Model=Latitude", "MakeModelSettings")]
    [InlineData("POST", "api/v1/RSettings?SerialNumber=SN1", "ComputerRoles")]
    [InlineData("GET", "api/v1/RSettings?SerialNumber=SN1", "ComputerRoles")]
    [InlineData("GET", "api/v2/RSettings?Role=Lab", "RoleSettings")]
    public async Task Answer_WhenTheDatabaseFails_Is500WithTheControllersMessage(string method, string url, string table)
    {
        // Each case drops the table its route reads. v1 role lookup by serial number reads
        // ComputerRoles, and v2 with Role reads RoleSettings.
        _api.Sql($"DROP TABLE {table}");

        var (status, body) = await _api.SendAsync(method, url);

        Assert.Equal(HttpStatusCode.InternalServerError, status);
        // The message is matched as a substring, so its text must stay exactly as the controllers
        // return it.
        Assert.Contains("Somthing went wrong on the server with your request.", body);
    }

    #endregion
}
