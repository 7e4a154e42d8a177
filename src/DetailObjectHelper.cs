/*
 * Reads and writes LightSwitch entity properties by name through their details sets. GetProperty
 * and SetProperty find the property with GetPropertyDef, which scans all properties and throws
 * ArgumentException when the name is absent. They then cast or assign its Value. GetProperty_ does
 * the same lookup over an existing property sequence.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Microsoft.LightSwitch.Details;
using Microsoft.LightSwitch;
using DevExpress.XtraReports.Native;

namespace DevExpress.XtraReports.LightSwitch {
	static class DetailObjectHelper {
		internal static IDetailsSet EntityObjectProperties(IEntityObject obj) {
			return obj.Details.Properties;
		}
		/// <summary>
		/// obj is cast to T before properties is called, so an obj that is not a T throws
		/// InvalidCastException. The first property whose name matches exactly wins.
		/// </summary>
		internal static IProperty GetPropertyDef<T>(IObjectWithDetails obj, Func<T, IDetailsSet> properties, string propertyName) {
			var allProperties = properties((T)obj).All();
			foreach(IProperty p in allProperties) {
				if(p.Name == propertyName)
					return p;
			}
			// A missing XtraReportService property gets a message pointing at the application data
			// sources. Any other name gets the generic message.
			String errorMessage =
				propertyName == LSConstants.XtraReportsDomainServicePropertyName
				? "Cannot find the XtraReportService data source. Please make sure that you added it to the application data sources."
				: string.Format("Cannot find propertyName {0}", propertyName);
			throw new ArgumentException(errorMessage);
		}
		internal static T GetProperty<T>(this IEntityObject obj, string propertyName) {
			return GetProperty<IEntityObject, T>(obj, EntityObjectProperties, propertyName);
		}
		internal static void SetProperty(this IEntityObject obj, string propertyName, object value) {
			var prop = GetPropertyDef<IEntityObject>(obj, EntityObjectProperties, propertyName);
			prop.Value = value;
		}
		internal static T GetProperty<O, T>(this O obj, Func<O, IDetailsSet> properties, string propertyName) where O : IObjectWithDetails {
			var prop = GetPropertyDef(obj, properties, propertyName);
			// A Value of another type throws InvalidCastException. A null Value cast to a
			// non-nullable value type T throws NullReferenceException.
			return (T)prop.Value;
		}
		internal static T GetProperty_<T>(this IEnumerable<IProperty> properties, string propertyName) {
			var prop = properties.FirstOrDefault(p => p.Name == propertyName);
			if(prop == null)
				throw new ArgumentException(string.Format("Cannot find propertyName {0}", propertyName));
			return (T)prop.Value;
		}
	}
}
