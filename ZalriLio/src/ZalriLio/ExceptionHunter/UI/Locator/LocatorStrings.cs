namespace ZalriLio.ExceptionHunter.UI.Locator {
	/// <summary>
	///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
	/// </summary>
	// Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
	// via un outil comme ResGen ou Visual Studio.
	// Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
	// avec l'option /str ou rregénérez votre projet VS.
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class LocatorStrings {
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal LocatorStrings() {
		}
		
		/// <summary>
		///   Retourne l'instance de ResourceManager mise en cache utilisée par cette classe.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalriLio.ExceptionHunter.UI.Locator.LocatorStrings", typeof(LocatorStrings).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		/// <summary>
		///   Retourne la culture utilisée pour toutes les recherches de ressources
		///   à l'aide de cette classe de ressource fortement typée.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
		}
		
		/// <summary>
		///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
		///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static void SetCulture(global::System.Globalization.CultureInfo value) {
			resourceCulture = value;
		}
		
		internal static string CannotReadAssemblyText {
			get {
				return ResourceManager.GetString("CannotReadAssembly", resourceCulture);
			}
		}
		
		internal static string CouldNotLoadAssemblyText {
			get {
				return ResourceManager.GetString("CouldNotLoadAssembly", resourceCulture);
			}
		}
		
		internal static string NotAnAssemblyText {
			get {
				return ResourceManager.GetString("NotAnAssembly", resourceCulture);
			}
		}
		
		internal static string NotTheRightAssemblyText {
			get {
				return ResourceManager.GetString("NotTheRightAssembly", resourceCulture);
			}
		}
		
		internal static string OpenDialogTitleText {
			get {
				return ResourceManager.GetString("OpenDialogTitle", resourceCulture);
			}
		}
		
		internal static string ResolvedText {
			get {
				return ResourceManager.GetString("Resolved", resourceCulture);
			}
		}
		
		internal static string UnresolvedText {
			get {
				return ResourceManager.GetString("Unresolved", resourceCulture);
			}
		}
	}
}
