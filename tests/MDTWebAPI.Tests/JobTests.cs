/*
 * Each test seeds a matching row and a decoy row with raw SQL, calls one lookup route and asserts
 * that only the matching row's value comes back. v1 routes are called with POST (form) or GET
 * (query), and v2 routes with GET. The assertions also pin the camelCase JSON property names. The
 * last two tests check the LogInputParameters switch and the number of tables created at start.
 */
using System.Net;
using Xunit;

namespace MDTWebAPI.Tests;

/// <summary>One short test per lookup, v1 and v2, then the logging setting and the start.</summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh database file, and
    /// Dispose deletes it.
    /// </summary>
    private readonly ApiFactory _api = new();

    public void Dispose() => _api.Dispose();

    [Fact]
    public async Task ComputerLookupV1_PostsSerialNumberAndGetsTheRow()
    {
        // SN2 is the decoy. If the serial number were ignored, both rows would return and the
        // one-element assertion would fail.
        _api.Sql("INSERT INTO ComputerSettings (SerialNumber, ID, OSDComputerName) VALUES ('SN1', 1, 'PC1'), ('SN2', 2, 'PC2')");

        var (status, body) = await _api.SendAsync("POST", "api/v1/CSettings?SerialNumber=SN1");

        Assert.Equal(HttpStatusCode.OK, status);
        // The column OSDComputerName is serialized as "osdComputerName".
        Assert.Equal(["PC1"], ApiFactory.Column(body, "osdComputerName"));
    }

    [Fact]
    public async Task ComputerLookupV1ByQuery_GetsTheAdministratorsOfAnAssetTag()
    {
        // "\\" in the C# literal is one backslash, so the stored value is CORP\admin1. The
        // expected value uses the same escape.
        _api.Sql("INSERT INTO ComputerAdministrators (AssetTag, ID, Sequence, Administrators) VALUES ('AT1', 1, 1, 'CORP\\admin1'), ('AT2', 2, 1, 'CORP\\admin2')");

        var (status, body) = await _api.SendAsync("GET", "api/v1/CAdmins?AssetTag=AT1");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(["CORP\\admin1"], ApiFactory.Column(body, "administrators"));
    }

    [Fact]
    public async Task ComputerLookupV2_GetsThePackagesOfAUuid()
    {
        _api.Sql("INSERT INTO ComputerPackages (UUID, ID, Sequence, Packages) VALUES ('U1', 1, 1, 'PKG1'), ('U2', 2, 1, 'PKG2')");

        var (status, body) = await _api.SendAsync("GET", "api/v2/CPackages?UUID=U1");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(["PKG1"], ApiFactory.Column(body, "packages"));
    }

    [Fact]
    public async Task LocationLookupV1_PostsAGatewayAndGetsItsSettings()
    {
        _api.Sql("INSERT INTO LocationSettings (Location, DefaultGateway, ID, OSDComputerName) VALUES ('HQ', '10.0.0.1', 1, 'HQ-PC'), ('Branch', '10.0.1.1', 2, 'BR-PC')");

        // The row is chosen by DefaultGateway, even though each row also carries a Location.
        var (status, body) = await _api.SendAsync("POST", "api/v1/LSettings?DefaultGateway=10.0.0.1");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(["HQ-PC"], ApiFactory.Column(body, "osdComputerName"));
    }

    [Fact]
    public async Task LocationLookupV2_GetsTheApplicationsOfAGateway()
    {
        _api.Sql("INSERT INTO LocationApplications (Location, DefaultGateway, ID, Sequence, Applications) VALUES ('HQ', '10.0.0.1', 1, 1, 'APP1'), ('Branch', '10.0.1.1', 2, 1, 'APP2')");

        var (status, body) = await _api.SendAsync("GET", "api/v2/LApps?DefaultGateway=10.0.0.1");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(["APP1"], ApiFactory.Column(body, "applications"));
    }

    [Fact]
    public async Task MakeModelLookupV1_PostsMakeAndModelAndGetsTheAdministrators()
    {
        // The decoy shares Make "Dell" but has another Model, so matching on Make alone would
        // return two rows.
        _api.Sql("INSERT INTO MakeModelAdministrators (Make, Model, ID, Sequence, Administrators) VALUES ('Dell', 'Latitude', 1, 1, 'CORP\\dell'), ('Dell', 'OptiPlex', 2, 1, 'CORP\\optiplex')");

        var (status, body) = await _api.SendAsync("POST", "api/v1/MMAdmins?Make=Dell&Model=Latitude");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(["CORP\\dell"], ApiFactory.Column(body, "administrators"));
    }

    [Fact]
    public async Task MakeModelLookupV2_GetsThePackagesOfAMakeAndModel()
    {
        _api.Sql("INSERT INTO MakeModelPackages (Make, Model, ID, Sequence, Packages) VALUES ('HP', 'EliteBook', 1, 1, 'HP-PKG'), ('HP', 'ProBook', 2, 1, 'PRO-PKG')");

        var (status, body) = await _api.SendAsync("GET", "api/v2/MMPackages?Make=HP&Model=EliteBook");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(["HP-PKG"], ApiFactory.Column(body, "packages"));
    }

    [Fact]
    public async Task RoleLookupV1_GetsTheSettingsOfTheMakeAndModelRole()
    {
        // The two statements run in one call, joined by ';'. Dell/Latitude resolves through
        // MakeModelRoles to "Laptops", and only that role's RoleSettings row may come back, not
        // "Desktops".
        _api.Sql("INSERT INTO MakeModelRoles (Make, Model, ID, Sequence, Role) VALUES ('Dell', 'Latitude', 1, 1, 'Laptops');"
            + "INSERT INTO RoleSettings (Role, ID, OSDComputerName) VALUES ('Laptops', 1, 'LAPTOP'), ('Desktops', 2, 'DESKTOP')");

        var (status, body) = await _api.SendAsync("POST", "api/v1/RSettings?Make=Dell&Model=Latitude");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(["LAPTOP"], ApiFactory.Column(body, "osdComputerName"));
    }

    [Fact]
    public async Task RoleLookupV1ByQuery_GetsThePackagesOfTheGatewayRole()
    {
        // Here a GET to v1 resolves the gateway through LocationRoles to "Lab" and then reads
        // RolePackages. "OFFICE-PKG" must stay out.
        _api.Sql("INSERT INTO LocationRoles (Location, DefaultGateway, ID, Sequence, Role) VALUES ('HQ', '10.0.0.1', 1, 1, 'Lab');"
            + "INSERT INTO RolePackages (Role, ID, Sequence, Packages) VALUES ('Lab', 1, 1, 'LAB-PKG'), ('Office', 2, 1, 'OFFICE-PKG')");

        var (status, body) = await _api.SendAsync("GET", "api/v1/RPackages?DefaultGateway=10.0.0.1");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(["LAB-PKG"], ApiFactory.Column(body, "packages"));
    }

    [Fact]
    public async Task RoleLookupV2_GetsTheAdministratorsOfARole()
    {
        _api.Sql("INSERT INTO RoleAdministrators (Role, ID, Sequence, Administrators) VALUES ('Kiosk', 1, 1, 'CORP\\kiosk'), ('Lab', 2, 1, 'CORP\\lab')");

        // v2 takes Role directly, with no resolution step in between.
        var (status, body) = await _api.SendAsync("GET", "api/v2/RAdmins?Role=Kiosk");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(["CORP\\kiosk"], ApiFactory.Column(body, "administrators"));
    }

    [Fact]
    public async Task LogInputParameters_LogsTheReceivedParametersOnlyWhenTrue()
    {
        // A second factory with the switch on has its own database and log queue. Both factories
        // serve the same request, so only the setting differs.
        using var logging = new ApiFactory(logInputParameters: true);

        await logging.SendAsync("GET", "api/v2/RSettings?Role=Kiosk&Role=Lab");
        await _api.SendAsync("GET", "api/v2/RSettings?Role=Kiosk&Role=Lab");

        // The two repeated Role values are expected joined by ", " in query order, as one exact
        // log line.
        Assert.Contains("Received parameters: Kiosk, Lab", logging.Logs);
        Assert.DoesNotContain(_api.Logs, line => line.StartsWith("Received parameters"));
    }

    [Fact]
    public void Start_CreatesTheTablesInTheConfiguredDatabase()
    {
        // The query counts the tables in sqlite_master. COUNT(*) comes back as a boxed long, hence
        // 20L. Any change in the tables created at start changes this number.
        Assert.Equal(20L, _api.Sql("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'"));
    }
}
