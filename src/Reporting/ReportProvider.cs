/*
 * Supplies three fixed strings as the header, footer and title text by overriding the hooks of its
 * base report provider.
 */
using System;

using jbQM1URWowCtYaED9Wh;
using Components;

namespace Reporting
{
    internal class ReportProvider : Fp5Ja9nbeDhMgUTnOyw.ReportProviderBase, IReportSource, IComponent, IDisposable
    {

        protected override string HeaderText()
        {
            return "table-bol";
        }

        protected override string FooterText()
        {
            return "player-card-info";
        }

        protected override string Title()
        {
            return "player-bet";
        }
    }
}
