using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.LightSwitch {
	/// <summary>
	/// A report's data source on a collection or a query of a LightSwitch data source. Its rows come
	/// from the handlers of FillDataSource.
	/// </summary>
	public class LightSwitchDataSource : IListSource {
		public static event EventHandler<FillDataSourceEventArgs> FillDataSource;
		readonly List<Parameter> queryParameters = new List<Parameter>();
		public string DataSourceName { get; set; }
		public string CollectionName { get; set; }
		public bool IsQuery { get; set; }
		public List<Parameter> QueryParameters {
			get { return queryParameters; }
		}
		bool IListSource.ContainsListCollection {
			get { return false; }
		}
		/// <summary>
		/// Raises FillDataSource with a read-only copy of the query parameters and gives the list that a
		/// handler set, or an empty one where none did.
		/// </summary>
		IList IListSource.GetList() {
			FillDataSourceEventArgs e = new FillDataSourceEventArgs(DataSourceName, CollectionName, IsQuery, new List<Parameter>(queryParameters).AsReadOnly());
			EventHandler<FillDataSourceEventArgs> handler = FillDataSource;
			if(handler != null)
				handler(this, e);
			return e.List ?? new ArrayList();
		}
	}
}
