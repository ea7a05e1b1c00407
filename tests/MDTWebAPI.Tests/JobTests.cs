using System.Net;
using Xunit;

namespace MDTWebAPI.Tests;

/// <summary>One short test per job of shared/JOBS.md.</summary>
public class JobTests : IDisposable
{
    private readonly ApiFactory _api = new();

    public void Dispose() => _api.Dispose();

    [Fact]
    public async Task Job1_ComputerLookupV1_PostsSerialNumberAndGetsTheRow()
    {
        _api.Sql("INSERT INTO ComputerSettings (SerialNumber, ID, OSDComputerName) VALUES ('SN1', 1, 'PC1'), ('SN2', 2, 'PC2')");

        var (status, body) = await _api.PostAsync("api/v1/CSettings", ("SerialNumber", "SN1"));

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(["PC1"], ApiFactory.Column(body, "osdComputerName"));
    }
}
