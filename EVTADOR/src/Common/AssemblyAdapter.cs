/*
 * Reads the product name from the entry assembly's AssemblyProductAttribute for both IAssembly
 * interfaces it implements, and returns an empty string whenever no usable name is found.
 */
using System.Reflection;
using EVTADOR.Common;

namespace EVTADOR.Common
{
	public class AssemblyAdapter : IAssembly, global::Common.IAssembly
	{
		public string ProductName
		{
			get
			{
				string appFriendlyName = string.Empty;
				// GetEntryAssembly can return null, for example when called from unmanaged code;
				// the name then stays empty.
				var entryAssembly = Assembly.GetEntryAssembly();
				if (entryAssembly != null)
				{
					object[] attr = entryAssembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
					if (attr.Length > 0)
					{
						var productAttr = (AssemblyProductAttribute)attr[0];
						appFriendlyName = productAttr.Product;
					}

					// Turns a null Product into an empty string, so callers never receive null.
					if (string.IsNullOrEmpty(appFriendlyName))
						appFriendlyName = string.Empty;
				}

				return appFriendlyName;
			}
		}
	}
}
