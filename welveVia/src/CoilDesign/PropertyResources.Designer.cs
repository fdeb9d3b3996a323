namespace CoilDesign {
    /// <summary>
    ///   Classe di risorse fortemente tipizzata per la ricerca di stringhe localizzate e così via.
    /// </summary>
    // Questa classe è stata generata automaticamente dalla classe StronglyTypedResourceBuilder.
    // mediante uno strumento quale ResGen o Visual Studio.
    // Per aggiungere o rimuovere un membro, modificare il file con estensione ResX ed eseguire nuovamente ResGen
    // con l'opzione /str oppure ricompilare il progetto VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class PropertyResources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PropertyResources() {
        }

        /// <summary>
        ///   Restituisce l'istanza della classe ResourceManager nella cache utilizzata da questa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringTable.GetString(21598), typeof(PropertyResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Esegue l'override della proprietà CurrentUICulture del thread corrente per tutte le
        ///   ricerche di risorse eseguite utilizzando questa classe di risorse fortemente tipizzata.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a &lt;?xml version=&quot;1.0&quot; encoding=&quot;utf-8&quot;?&gt;
        ///&lt;configuration&gt;
        ///  &lt;configSections&gt;
        ///    &lt;!--For more information on Entity Framework configuration, visit http://go.microsoft.com/fwlink/?LinkID=237468 --&gt;
        ///    &lt;section name=&quot;entityFramework&quot; type=&quot;System.Data.Entity.Internal.ConfigFile.EntityFrameworkSection, EntityFramework, Version=6.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089&quot; requirePermission=&quot;false&quot; /&gt;
        ///    &lt;section name=&quot;oracle.manageddataaccess.client&quot; type=&quot;System.Data.Common.DbProviderConfigurationHandler, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089&quot;/&gt;
        ///  &lt;/configSections&gt;
        ///  &lt;startup&gt; 
        ///    &lt;supportedRuntime version=&quot;v4.0&quot; sku=&quot;.NETFramework,Version= [Resto della stringa troncato]&quot;; .
        /// </summary>
        internal static string config {
            get {
                return ResourceManager.GetString(StringTable.GetString(21669), resourceCulture);
            }
        }
        
        internal static string Data {
            get {
                return ResourceManager.GetString(StringTable.GetString(21682), resourceCulture);
            }
        }
        
        internal static byte[] R1234yf {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21691), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R1234ze {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21706), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R1270 {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21721), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R134A {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21732), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R22 {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21743), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R290 {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21750), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R32 {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21759), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R404A {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21766), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R407A {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21777), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R407C {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21788), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R407F {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21799), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R410A {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21810), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R410K {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21821), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R417A {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21832), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R424A {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21843), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R434A {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21854), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R448A {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21865), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R449A {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21876), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R450A {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21887), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R452A {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21898), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R452B {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21909), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R454A {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21920), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R454B {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21931), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R454C {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21942), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R502 {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21953), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R507A {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21962), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R513A {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21973), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R600A {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21984), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R717 {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(21995), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R718 {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(22004), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] R744 {
            get {
                object obj = ResourceManager.GetObject(StringTable.GetString(22013), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a D-Palette.
        /// </summary>
        internal static string T_ALETTE {
            get {
                return ResourceManager.GetString(StringTable.GetString(15246), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Distr..
        /// </summary>
        internal static string T_DISTRIBUZIONI {
            get {
                return ResourceManager.GetString(StringTable.GetString(15567), resourceCulture);
            }
        }
        
        internal static string T_FAN {
            get {
                return ResourceManager.GetString(StringTable.GetString(15795), resourceCulture);
            }
        }
        
        internal static string T_FINSSPACE {
            get {
                return ResourceManager.GetString(StringTable.GetString(15839), resourceCulture);
            }
        }
        
        internal static string T_FLUID_TYPE {
            get {
                return ResourceManager.GetString(StringTable.GetString(15903), resourceCulture);
            }
        }
        
        internal static string T_FREON {
            get {
                return ResourceManager.GetString(StringTable.GetString(15959), resourceCulture);
            }
        }
        
        internal static string T_GEOMETRIES {
            get {
                return ResourceManager.GetString(StringTable.GetString(16369), resourceCulture);
            }
        }
        
        internal static string T_HDR_SELECT {
            get {
                return ResourceManager.GetString(StringTable.GetString(22022), resourceCulture);
            }
        }
        
        internal static string T_LAV_TUBI {
            get {
                return ResourceManager.GetString(StringTable.GetString(16794), resourceCulture);
            }
        }
        
        internal static string T_MANDRINATURE {
            get {
                return ResourceManager.GetString(StringTable.GetString(22047), resourceCulture);
            }
        }
        
        internal static string T_NOZZLE {
            get {
                return ResourceManager.GetString(StringTable.GetString(18300), resourceCulture);
            }
        }
        
        internal static string T_OPTIONS {
            get {
                return ResourceManager.GetString(StringTable.GetString(22076), resourceCulture);
            }
        }
        
        internal static string T_PARAMETERS {
            get {
                return ResourceManager.GetString(StringTable.GetString(22095), resourceCulture);
            }
        }
        
        internal static string T_PLANTS {
            get {
                return ResourceManager.GetString(StringTable.GetString(22120), resourceCulture);
            }
        }
        
        internal static string T_PRESSE {
            get {
                return ResourceManager.GetString(StringTable.GetString(18412), resourceCulture);
            }
        }
        
        internal static string T_SUDD_CIRCUITI {
            get {
                return ResourceManager.GetString(StringTable.GetString(19122), resourceCulture);
            }
        }
        
        internal static string T_TIPO_TUBO {
            get {
                return ResourceManager.GetString(StringTable.GetString(19216), resourceCulture);
            }
        }
        
        internal static string T_TUBI_COLLETT {
            get {
                return ResourceManager.GetString(StringTable.GetString(19281), resourceCulture);
            }
        }
        
        internal static string T_TUBI_SCAMBIO {
            get {
                return ResourceManager.GetString(StringTable.GetString(22137), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a U.M. .
        /// </summary>
        internal static string T_UM {
            get {
                return ResourceManager.GetString(StringTable.GetString(22166), resourceCulture);
            }
        }
    }
}
