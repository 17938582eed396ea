// Stand-in for the maker's licence server, which cannot be reached from here: it refuses every request.
namespace Licensing
{
    public record LicenseAnswer(bool Granted, string Message);

    public static class LicenseServer
    {
        public static LicenseAnswer Check(string product, string version, string machine) =>
            new LicenseAnswer(false, $"No licence for {product} {version} on {machine}: the licence server refused the request.");
    }
}
