#pragma warning disable 1591

namespace DravoVo {
	
	
	/// <summary>
	/// Class containing all compiled resources for this application
	/// </summary>
	public partial class Resource {
		
		/// <summary>
		/// Class containing all the attribute definitions for this application
		/// </summary>
		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		/// <summary>
		/// Class containing all the xml file references for this application
		/// </summary>
		public partial class Xml {
			// File Resources/xml/image_share_filepaths.xml
			public const int image_share_filepaths = 2131886080;
			// File Resources/xml/microsoft_maui_essentials_fileprovider_file_paths.xml
			public const int microsoft_maui_essentials_fileprovider_file_paths = 2131886081;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
