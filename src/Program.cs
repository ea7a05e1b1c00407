/*
 * Registers controllers, XML formatters, API versioning, a SQLite context and a scoped repository,
 * then builds and runs the app.
 */
using MDTWebAPI.Entities;
using MDTWebAPI.Services;
using Microsoft.EntityFrameworkCore;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllers().AddXmlSerializerFormatters();
builder.Services.AddApiVersioning().AddMvc();
builder.Services.AddDbContext<MDTDBContext>(options => options.UseSqlite(builder.Configuration.GetConnectionString("MDTDatabase")));
builder.Services.AddScoped<IMDTRepository, MDTRepository>();

var app = builder.Build();

// The scoped context must be resolved from a scope, and the database is made to exist before
// app.Run serves requests.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<MDTDBContext>().Database.EnsureCreated();
}

app.MapControllers();
app.Run();
