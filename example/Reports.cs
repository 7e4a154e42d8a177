using DevExpress.XtraReports.LightSwitch;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;

namespace LightSwitchApplication {
	/// <summary>
	/// Every customer, from the ApplicationData collection Customers.
	/// </summary>
	public class CustomersReport : LightSwitchReport {
		public CustomersReport() {
			Name = "CustomersReport";
			DataSource = new LightSwitchDataSource { DataSourceName = "ApplicationData", CollectionName = "Customers" };
		}
	}
	/// <summary>
	/// The customers of one city, from the query CustomersByCity and its parameter City.
	/// </summary>
	public class CustomersByCityReport : LightSwitchReport {
		public CustomersByCityReport() {
			Name = "CustomersByCityReport";
			LightSwitchDataSource dataSource = new LightSwitchDataSource { DataSourceName = "ApplicationData", CollectionName = "CustomersByCity", IsQuery = true };
			dataSource.QueryParameters.Add(new Parameter { Name = "City" });
			DataSource = dataSource;
		}
	}
}
