/*
 * Carries the HTTP request context into child threads: the parent thread captures it as state, and
 * the child restores it as its current context.
 */
using System.Web;
using DevExpress.XtraReports.Service.Native.Services;

namespace DevExpress.XtraReports.LightSwitch.Server.Native.Services {
	class ThreadWebFactoryService : DevExpress.Xpf.Printing.Service.Native.Services.ThreadFactoryService {
		protected override object CreateParentThreadStateObject() {
			return HttpContext.Current;
		}
		protected override void ProcessChildThreadStateObject(object stateObject) {
			HttpContext ctx = stateObject as HttpContext;
			// A null or non-HttpContext state leaves the child's context unchanged.
			if(ctx != null) {
				HttpContext.Current = ctx;
			}
		}
	}
}
