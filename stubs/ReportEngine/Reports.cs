// Stand-in for the report engine's report model, a plain one with no layout, fonts or
// drawing: a report's document has one line per row of its data source.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;

namespace DevExpress.Data {
	public interface IDataContainer {
		object DataSource { get; }
	}
}

namespace DevExpress.Data.Browsing {
	public static class FakedListCreator {
		public static IList CreateFakedList(object source) {
			return ((IEnumerable)source).Cast<object>().ToList();
		}
	}
}

namespace DevExpress.XtraReports.Parameters {
	public class Parameter {
		public string Name { get; set; }
		public object Value { get; set; }
	}
}

namespace DevExpress.XtraReports.UI {
	public class XRControl {
		public string Name { get; set; }
		public List<XRControl> Controls { get; } = new List<XRControl>();
	}
	public class XtraReport : XRControl, IDataContainer {
		public object DataSource { get; set; }
		public List<Parameter> Parameters { get; } = new List<Parameter>();
		public List<FormattingRule> FormattingRules { get; } = new List<FormattingRule>();
		public List<CalculatedField> CalculatedFields { get; } = new List<CalculatedField>();
		/// <summary>
		/// One row of values a row of the data source: the row's public property values.
		/// </summary>
		public List<string[]> CreateDocument() {
			IListSource listSource = DataSource as IListSource;
			IEnumerable rows = listSource != null ? listSource.GetList() : (IEnumerable)DataSource;
			return rows.Cast<object>()
				.Select(row => row.GetType().GetProperties().Select(p => string.Concat(p.GetValue(row, null))).ToArray())
				.ToList();
		}
	}
	public class FormattingRule {
		public string Name { get; set; }
		public object DataSource { get; set; }
	}
	public class CalculatedField {
		public string Name { get; set; }
		public object DataSource { get; set; }
	}
}

namespace DevExpress.XtraReports.Native {
	public class ParameterPath {
		public ParameterPath(Parameter parameter, string path) {
			Parameter = parameter;
			Path = path;
		}
		public Parameter Parameter { get; private set; }
		public string Path { get; private set; }
	}
	/// <summary>
	/// Collects a report's parameters with their paths: the report's own, then what each control gives.
	/// </summary>
	public class NestedParameterCollector {
		public List<ParameterPath> Collect(XtraReport report) {
			List<ParameterPath> result = report.Parameters.Select(p => new ParameterPath(p, p.Name)).ToList();
			Collect(report, string.Empty, result);
			OnParametersCollected();
			return result;
		}
		void Collect(XRControl control, string path, List<ParameterPath> result) {
			result.AddRange(ProcessCurrentXRControl(control, path));
			foreach(XRControl child in control.Controls)
				Collect(child, ConcatPath(path, control.Name), result);
		}
		protected virtual IEnumerable<ParameterPath> ProcessCurrentXRControl(XRControl control, string path) {
			return Enumerable.Empty<ParameterPath>();
		}
		protected virtual void OnParametersCollected() {
		}
		protected static string ConcatPath(params string[] parts) {
			return string.Join(".", parts.Where(part => !string.IsNullOrEmpty(part)));
		}
	}
}
