namespace DevExpress.XtraReports.UI {
	/// <summary>
	/// The base class of the reports that a LightSwitch application serves by their short name.
	/// </summary>
	public class LightSwitchReport : XtraReport {
	}
}
