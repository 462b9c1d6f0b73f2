using Android.Runtime;

[assembly: global::Android.Runtime.ResourceDesignerAttribute("EvvoVan.Resource", IsApplication=true)]

namespace EvvoVan
{
	public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
	{
		
		public Resource()
		{
		}
	}
}
