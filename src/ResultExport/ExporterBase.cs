namespace ResultExport
{
    /// <summary>
    /// Base of the exporters; an exporter is known by its name.
    /// </summary>
    internal class ExporterBase
    {
        protected virtual string GetName()
        {
            return GetType().Name;
        }
    }
}
