/*
 * Supplies a result-file exporter whose display name is read from the shared string table.
 */
namespace Labels
{
    class FallbackDescriptor : ResultExport.ResultFileExporter
    {
        protected override string GetName()
        {
            return Resources.StringTable.GetString(35830);
        }
    }
}
