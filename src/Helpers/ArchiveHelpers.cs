/*
 * Forwards a zip entry lookup by URL path to the core helper.
 */
using System.IO;

namespace LannoDor.Helpers;

public static class ArchiveHelpers
{
    public static Stream GetStreamEntryInZip(string urlPath)
    {
        return Core.Helpers.ArchiveHelpers.GetStreamEntryInZip(urlPath);
    }
}
