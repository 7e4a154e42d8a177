using System;
using System.Collections;
using System.Collections.ObjectModel;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.LightSwitch {
	/// <summary>
	/// Tells a FillDataSource handler which rows a LightSwitchDataSource asks for; the handler sets List.
	/// </summary>
	public class FillDataSourceEventArgs : EventArgs {
		public FillDataSourceEventArgs(string dataSourceName, string collectionName, bool isQuery, ReadOnlyCollection<Parameter> parameters) {
			DataSourceName = dataSourceName;
			CollectionName = collectionName;
			IsQuery = isQuery;
			Parameters = parameters;
		}
		public string DataSourceName { get; private set; }
		public string CollectionName { get; private set; }
		public bool IsQuery { get; private set; }
		public ReadOnlyCollection<Parameter> Parameters { get; private set; }
		public IList List { get; set; }
	}
}
