/*
 * Collects the query parameters of LightSwitch data sources across a report's controls, through
 * the hook that the base nested collector calls for each control. Each control's data source is
 * scanned once per collection pass and tracked in viewedDataSources. A report also contributes the
 * parameters of the data sources behind its formatting rules and calculated fields. The tracking
 * list is emptied when collection finishes, so the next pass starts fresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.Native;
using DevExpress.Data;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.LightSwitch;
using DevExpress.XtraReports.Service;
namespace DevExpress.XtraReports.LightSwitch.Server.Native {
	public class LightSwitchParameterCollector : NestedParameterCollector {
		protected override IEnumerable<ParameterPath> ProcessCurrentXRControl(XRControl control, string path) {
			IDataContainer container = control as IDataContainer;
			if(container != null) {
				object ds = container.DataSource;
				// A data source shared by several controls yields parameters only under the first
				// control's path. It is recorded after its parameters are yielded, so an
				// enumeration stopped early leaves it unrecorded.
				if(!viewedDataSources.Contains(ds)) {
					foreach(ParameterPath pp in GetDataSourceParameters(ds, ConcatPath(path, control.Name)))
						yield return pp;
					viewedDataSources.Add(ds);
				}
			}
			XtraReport report = control as XtraReport;
			if(report == null)
				yield break;
			// The data sources of formatting rules and calculated fields are not deduplicated, so
			// each one yields its query parameters.
			foreach(FormattingRule fr in report.FormattingRules) {
				foreach(ParameterPath pp in GetDataSourceParameters(fr.DataSource, ConcatPath(path, control.Name, fr.Name)))
					yield return pp;
			}
			foreach(CalculatedField cf in report.CalculatedFields) {
				foreach(ParameterPath pp in GetDataSourceParameters(cf.DataSource, ConcatPath(path, control.Name, cf.Name)))
					yield return pp;
			}
		}
		/// <summary>
		/// Any data source that is not a LightSwitchDataSource, null included, yields nothing. Each
		/// parameter's path is the given path joined with the parameter's name.
		/// </summary>
		private static IEnumerable<ParameterPath> GetDataSourceParameters(object dataSource, string path) {
			LightSwitchDataSource lsDataSource = dataSource as LightSwitchDataSource;
			if(lsDataSource == null)
				yield break;
			foreach(Parameters.Parameter p in lsDataSource.QueryParameters) 
				yield return new ParameterPath(p, ConcatPath(path, p.Name));
		}
		readonly List<object> viewedDataSources = new List<object>();
		protected override void OnParametersCollected() {
			viewedDataSources.Clear();
		}
	}
}
