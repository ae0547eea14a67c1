/*
 * Registers a resolver for the com/sothree/slidinguppanel Java package with TypeManager, so Java
 * class names in that package map to managed types. The resolver builds its mapping table on its
 * first call and reuses it afterwards.
 */
using System;
using Android.Runtime;

namespace Java.Interop {
	internal class __TypeRegistrations {
		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (
					new string[]{"com/sothree/slidinguppanel"},
					new Converter<String, Type>[]{lookup_com_sothree_slidinguppanel_package});
		}
		
		/// <summary>
		/// Stays null until the package resolver first runs, then holds the table for later
		/// lookups.
		/// </summary>
		static string[] package_com_sothree_slidinguppanel_mappings;
		static Type Lookup (string[] mappings, string javaType)
		{
			var type = TypeManager.LookupTypeMapping (mappings, javaType);
			// An unmapped Java name returns null without calling Type.GetType.
			if (type == null) return null;
			return Type.GetType (type);
		}
		
		static Type lookup_com_sothree_slidinguppanel_package (string klass)
		{
			if (package_com_sothree_slidinguppanel_mappings == null) {
				// Each entry pairs a Java name, with nested classes joined by $, to a managed
				// name, with nested types joined by /, separated by a colon.
				package_com_sothree_slidinguppanel_mappings = new string [] {
					"com/sothree/slidinguppanel/ScrollableViewHelper:SOThree.SlidingUpPanelLib.ScrollableViewHelper",
					"com/sothree/slidinguppanel/SlidingUpPanelLayout:SOThree.SlidingUpPanelLib.SlidingUpPanelLayout",
					"com/sothree/slidinguppanel/SlidingUpPanelLayout$LayoutParams:SOThree.SlidingUpPanelLib.SlidingUpPanelLayout/LayoutParams",
					"com/sothree/slidinguppanel/SlidingUpPanelLayout$PanelState:SOThree.SlidingUpPanelLib.SlidingUpPanelLayout/PanelState",
					"com/sothree/slidinguppanel/SlidingUpPanelLayout$SimplePanelSlideListener:SOThree.SlidingUpPanelLib.SlidingUpPanelLayout/SimplePanelSlideListener",
					"com/sothree/slidinguppanel/ViewDragHelper:SOThree.SlidingUpPanelLib.ViewDragHelper",
					"com/sothree/slidinguppanel/ViewDragHelper$Callback:SOThree.SlidingUpPanelLib.ViewDragHelper/Callback",
				};
			}
			return Lookup (package_com_sothree_slidinguppanel_mappings, klass);
		}
	}
}
