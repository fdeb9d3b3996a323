namespace AlvoNor.Core.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal Resources()
        {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AlvoNor.Core.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        public static string AccessoriesProperties
        {
            get
            {
                return ResourceManager.GetString("AccessoriesProperties", resourceCulture);
            }
        }
        public static string AcousticData
        {
            get
            {
                return ResourceManager.GetString("AcousticData", resourceCulture);
            }
        }
        public static string AcousticDataMemo
        {
            get
            {
                return ResourceManager.GetString("AcousticDataMemo", resourceCulture);
            }
        }
        public static string ActiveComponents
        {
            get
            {
                return ResourceManager.GetString("ActiveComponents", resourceCulture);
            }
        }
        public static string ActualNoiseData
        {
            get
            {
                return ResourceManager.GetString("ActualNoiseData", resourceCulture);
            }
        }
        public static string AddAirMixingValveWarning
        {
            get
            {
                return ResourceManager.GetString("AddAirMixingValveWarning", resourceCulture);
            }
        }
        public static string AddAntivibrationCoupling
        {
            get
            {
                return ResourceManager.GetString("AddAntivibrationCoupling", resourceCulture);
            }
        }
        public static string AddComponent
        {
            get
            {
                return ResourceManager.GetString("AddComponent", resourceCulture);
            }
        }
        public static string AddComponentAfter
        {
            get
            {
                return ResourceManager.GetString("AddComponentAfter", resourceCulture);
            }
        }
        public static string AddComponentBefore
        {
            get
            {
                return ResourceManager.GetString("AddComponentBefore", resourceCulture);
            }
        }
        public static string AddDamperWarning
        {
            get
            {
                return ResourceManager.GetString("AddDamperWarning", resourceCulture);
            }
        }
        public static string AddFlangeConnector
        {
            get
            {
                return ResourceManager.GetString("AddFlangeConnector", resourceCulture);
            }
        }
        public static string AddPreHeaterWarning
        {
            get
            {
                return ResourceManager.GetString("AddPreHeaterWarning", resourceCulture);
            }
        }
        public static string AddRegulation
        {
            get
            {
                return ResourceManager.GetString("AddRegulation", resourceCulture);
            }
        }
        public static string AddSensor
        {
            get
            {
                return ResourceManager.GetString("AddSensor", resourceCulture);
            }
        }
        public static string AddUnit
        {
            get
            {
                return ResourceManager.GetString("AddUnit", resourceCulture);
            }
        }
        public static string AddWaterMixingValve
        {
            get
            {
                return ResourceManager.GetString("AddWaterMixingValve", resourceCulture);
            }
        }
        public static string AirParameters
        {
            get
            {
                return ResourceManager.GetString("AirParameters", resourceCulture);
            }
        }
        public static string AmbienceNosie
        {
            get
            {
                return ResourceManager.GetString("AmbienceNosie", resourceCulture);
            }
        }
        public static string AnalogControlConditionName
        {
            get
            {
                return ResourceManager.GetString("AnalogControlConditionName", resourceCulture);
            }
        }
        public static string AppearanceCompoundSchemaSymbol
        {
            get
            {
                return ResourceManager.GetString("AppearanceCompoundSchemaSymbol", resourceCulture);
            }
        }
        public static string AreaWeatherData
        {
            get
            {
                return ResourceManager.GetString("AreaWeatherData", resourceCulture);
            }
        }
        public static string AvailableUpdates
        {
            get
            {
                return ResourceManager.GetString("AvailableUpdates", resourceCulture);
            }
        }
        public static string BackupDelay
        {
            get
            {
                return ResourceManager.GetString("BackupDelay", resourceCulture);
            }
        }
        public static string BackupFilesFound
        {
            get
            {
                return ResourceManager.GetString("BackupFilesFound", resourceCulture);
            }
        }
        public static string BasicProperties
        {
            get
            {
                return ResourceManager.GetString("BasicProperties", resourceCulture);
            }
        }
        public static string BranchLines
        {
            get
            {
                return ResourceManager.GetString("BranchLines", resourceCulture);
            }
        }
        public static string BypassDoesNotAffectSelection
        {
            get
            {
                return ResourceManager.GetString("BypassDoesNotAffectSelection", resourceCulture);
            }
        }
        public static string CleanFilterPressureDrop
        {
            get
            {
                return ResourceManager.GetString("CleanFilterPressureDrop", resourceCulture);
            }
        }
        public static string ClipboardExport
        {
            get
            {
                return ResourceManager.GetString("ClipboardExport", resourceCulture);
            }
        }
        public static string CommunicationModuleType
        {
            get
            {
                return ResourceManager.GetString("CommunicationModuleType", resourceCulture);
            }
        }
        public static string CompliesERPLimits
        {
            get
            {
                return ResourceManager.GetString("CompliesERPLimits", resourceCulture);
            }
        }
        public static string Component
        {
            get
            {
                return ResourceManager.GetString("Component", resourceCulture);
            }
        }
        public static string ComponentProperties
        {
            get
            {
                return ResourceManager.GetString("ComponentProperties", resourceCulture);
            }
        }
        public static string ComponentPropertiesId
        {
            get
            {
                return ResourceManager.GetString("ComponentPropertiesId", resourceCulture);
            }
        }
        public static string ComponentsReplaced
        {
            get
            {
                return ResourceManager.GetString("ComponentsReplaced", resourceCulture);
            }
        }
        public static string Computation
        {
            get
            {
                return ResourceManager.GetString("Computation", resourceCulture);
            }
        }
        public static string ComputeOperatingPoint
        {
            get
            {
                return ResourceManager.GetString("ComputeOperatingPoint", resourceCulture);
            }
        }
        public static string CondensationTemperature
        {
            get
            {
                return ResourceManager.GetString("CondensationTemperature", resourceCulture);
            }
        }
        public static string CondensationUnit
        {
            get
            {
                return ResourceManager.GetString("CondensationUnit", resourceCulture);
            }
        }
        public static string CondensationUnitMemo
        {
            get
            {
                return ResourceManager.GetString("CondensationUnitMemo", resourceCulture);
            }
        }
        public static string CondensationUnitRelayMemo
        {
            get
            {
                return ResourceManager.GetString("CondensationUnitRelayMemo", resourceCulture);
            }
        }
        public static string CondensationUnitReportHeader
        {
            get
            {
                return ResourceManager.GetString("CondensationUnitReportHeader", resourceCulture);
            }
        }
        public static string CondensationUnitSchemeMemo
        {
            get
            {
                return ResourceManager.GetString("CondensationUnitSchemeMemo", resourceCulture);
            }
        }
        public static string CondensationUnitSchemeWithManyCircuitsMemo
        {
            get
            {
                return ResourceManager.GetString("CondensationUnitSchemeWithManyCircuitsMemo", resourceCulture);
            }
        }
        public static string CondensationUnitsWereAdded
        {
            get
            {
                return ResourceManager.GetString("CondensationUnitsWereAdded", resourceCulture);
            }
        }
        public static string CondensationUnitsWereRemoved
        {
            get
            {
                return ResourceManager.GetString("CondensationUnitsWereRemoved", resourceCulture);
            }
        }
        public static string CondensationUnitsWereReplaced
        {
            get
            {
                return ResourceManager.GetString("CondensationUnitsWereReplaced", resourceCulture);
            }
        }
        public static string CondensationUnitType
        {
            get
            {
                return ResourceManager.GetString("CondensationUnitType", resourceCulture);
            }
        }
        public static string Configuration_Unknown
        {
            get
            {
                return ResourceManager.GetString("Configuration_Unknown", resourceCulture);
            }
        }
        public static string ConfirmClickUninstallation
        {
            get
            {
                return ResourceManager.GetString("ConfirmClickUninstallation", resourceCulture);
            }
        }
        public static string ConstructionDesign
        {
            get
            {
                return ResourceManager.GetString("ConstructionDesign", resourceCulture);
            }
        }
        public static string ConstructionDoesNotAffectSelection
        {
            get
            {
                return ResourceManager.GetString("ConstructionDoesNotAffectSelection", resourceCulture);
            }
        }
        public static string Contacts_Text
        {
            get
            {
                return ResourceManager.GetString("Contacts_Text", resourceCulture);
            }
        }
        public static string Context
        {
            get
            {
                return ResourceManager.GetString("Context", resourceCulture);
            }
        }
        public static string Cooling_RequestedTemperatureWasNotReached
        {
            get
            {
                return ResourceManager.GetString("Cooling_RequestedTemperatureWasNotReached", resourceCulture);
            }
        }
        public static string CoolingMedium
        {
            get
            {
                return ResourceManager.GetString("CoolingMedium", resourceCulture);
            }
        }
        public static string Count
        {
            get
            {
                return ResourceManager.GetString("Count", resourceCulture);
            }
        }
        public static string CreateNew
        {
            get
            {
                return ResourceManager.GetString("CreateNew", resourceCulture);
            }
        }
        public static string CustomComputation
        {
            get
            {
                return ResourceManager.GetString("CustomComputation", resourceCulture);
            }
        }
        public static string CustomComputationsCleared
        {
            get
            {
                return ResourceManager.GetString("CustomComputationsCleared", resourceCulture);
            }
        }
        public static string CustomerRequests
        {
            get
            {
                return ResourceManager.GetString("CustomerRequests", resourceCulture);
            }
        }
        public static string CzechLanguage
        {
            get
            {
                return ResourceManager.GetString("CzechLanguage", resourceCulture);
            }
        }
        public static string DamperHasToBeOrderedSeparately
        {
            get
            {
                return ResourceManager.GetString("DamperHasToBeOrderedSeparately", resourceCulture);
            }
        }
        public static string DamperHeader
        {
            get
            {
                return ResourceManager.GetString("DamperHeader", resourceCulture);
            }
        }
        public static string DamperItem1
        {
            get
            {
                return ResourceManager.GetString("DamperItem1", resourceCulture);
            }
        }
        public static string DefaultUnitName
        {
            get
            {
                return ResourceManager.GetString("DefaultUnitName", resourceCulture);
            }
        }
        public static string Digireg_MainBreakerType
        {
            get
            {
                return ResourceManager.GetString("Digireg_MainBreakerType", resourceCulture);
            }
        }
        public static string Dimensions
        {
            get
            {
                return ResourceManager.GetString("Dimensions", resourceCulture);
            }
        }
        public static string DimensionsProperty
        {
            get
            {
                return ResourceManager.GetString("DimensionsProperty", resourceCulture);
            }
        }
        public static string DirectAirUnit
        {
            get
            {
                return ResourceManager.GetString("DirectAirUnit", resourceCulture);
            }
        }
        public static string DirectEvaporatorData_ReportMemo1
        {
            get
            {
                return ResourceManager.GetString("DirectEvaporatorData_ReportMemo1", resourceCulture);
            }
        }
        public static string DirectEvaporatorData_ReportMemo2
        {
            get
            {
                return ResourceManager.GetString("DirectEvaporatorData_ReportMemo2", resourceCulture);
            }
        }
        public static string DirectionalFactor_EighthSphere
        {
            get
            {
                return ResourceManager.GetString("DirectionalFactor_EighthSphere", resourceCulture);
            }
        }
        public static string DirectionalFactor_HalfSphere
        {
            get
            {
                return ResourceManager.GetString("DirectionalFactor_HalfSphere", resourceCulture);
            }
        }
        public static string DirectionalFactor_QuarterSphere
        {
            get
            {
                return ResourceManager.GetString("DirectionalFactor_QuarterSphere", resourceCulture);
            }
        }
        public static string DismountableDesignHeader
        {
            get
            {
                return ResourceManager.GetString("DismountableDesignHeader", resourceCulture);
            }
        }
        public static string DismountableDesignItem1
        {
            get
            {
                return ResourceManager.GetString("DismountableDesignItem1", resourceCulture);
            }
        }
        public static string DismountableDesignItem10
        {
            get
            {
                return ResourceManager.GetString("DismountableDesignItem10", resourceCulture);
            }
        }
        public static string DismountableDesignItem11
        {
            get
            {
                return ResourceManager.GetString("DismountableDesignItem11", resourceCulture);
            }
        }
        public static string DismountableDesignItem2
        {
            get
            {
                return ResourceManager.GetString("DismountableDesignItem2", resourceCulture);
            }
        }
        public static string DismountableDesignItem3
        {
            get
            {
                return ResourceManager.GetString("DismountableDesignItem3", resourceCulture);
            }
        }
        public static string DismountableDesignItem4
        {
            get
            {
                return ResourceManager.GetString("DismountableDesignItem4", resourceCulture);
            }
        }
        public static string DismountableDesignItem5
        {
            get
            {
                return ResourceManager.GetString("DismountableDesignItem5", resourceCulture);
            }
        }
        public static string DismountableDesignItem6
        {
            get
            {
                return ResourceManager.GetString("DismountableDesignItem6", resourceCulture);
            }
        }
        public static string DismountableDesignItem7
        {
            get
            {
                return ResourceManager.GetString("DismountableDesignItem7", resourceCulture);
            }
        }
        public static string DismountableDesignItem8
        {
            get
            {
                return ResourceManager.GetString("DismountableDesignItem8", resourceCulture);
            }
        }
        public static string DismountableDesignItem9
        {
            get
            {
                return ResourceManager.GetString("DismountableDesignItem9", resourceCulture);
            }
        }
        public static string DownloadingDataFiles
        {
            get
            {
                return ResourceManager.GetString("DownloadingDataFiles", resourceCulture);
            }
        }
        public static string DownloadingFilesFailed
        {
            get
            {
                return ResourceManager.GetString("DownloadingFilesFailed", resourceCulture);
            }
        }
        public static string DPH_Text
        {
            get
            {
                return ResourceManager.GetString("DPH_Text", resourceCulture);
            }
        }
        public static string DropHere
        {
            get
            {
                return ResourceManager.GetString("DropHere", resourceCulture);
            }
        }
        public static string DxfExport2D
        {
            get
            {
                return ResourceManager.GetString("DxfExport2D", resourceCulture);
            }
        }
        public static string DxfExport3D
        {
            get
            {
                return ResourceManager.GetString("DxfExport3D", resourceCulture);
            }
        }
        public static string DxfExportFailed
        {
            get
            {
                return ResourceManager.GetString("DxfExportFailed", resourceCulture);
            }
        }
        public static string DxfFiles
        {
            get
            {
                return ResourceManager.GetString("DxfFiles", resourceCulture);
            }
        }
        public static string EkodesignHeader
        {
            get
            {
                return ResourceManager.GetString("EkodesignHeader", resourceCulture);
            }
        }
        public static string ElectricHeating
        {
            get
            {
                return ResourceManager.GetString("ElectricHeating", resourceCulture);
            }
        }
        public static string Group_Dimensions
        {
            get
            {
                return ResourceManager.GetString("Group_Dimensions", resourceCulture);
            }
        }
        public static string RallavelProjects
        {
            get
            {
                return ResourceManager.GetString("RallavelProjects", resourceCulture);
            }
        }
        public static string Alvonor_CompanyCity
        {
            get
            {
                return ResourceManager.GetString("Alvonor_CompanyCity", resourceCulture);
            }
        }
        public static string Alvonor_CompanyShortName
        {
            get
            {
                return ResourceManager.GetString("Alvonor_CompanyShortName", resourceCulture);
            }
        }
        public static string Alvonor_EmailAddress
        {
            get
            {
                return ResourceManager.GetString("Alvonor_EmailAddress", resourceCulture);
            }
        }
        public static string Alvonor_PhoneNumber
        {
            get
            {
                return ResourceManager.GetString("Alvonor_PhoneNumber", resourceCulture);
            }
        }
        public static string Alvonor_WebSite
        {
            get
            {
                return ResourceManager.GetString("Alvonor_WebSite", resourceCulture);
            }
        }
        public static string EnclosureHeader
        {
            get
            {
                return ResourceManager.GetString("EnclosureHeader", resourceCulture);
            }
        }
        public static string EnclosureItem1
        {
            get
            {
                return ResourceManager.GetString("EnclosureItem1", resourceCulture);
            }
        }
        public static string EnclosureItem2
        {
            get
            {
                return ResourceManager.GetString("EnclosureItem2", resourceCulture);
            }
        }
        public static string EnclosureItem3
        {
            get
            {
                return ResourceManager.GetString("EnclosureItem3", resourceCulture);
            }
        }
        public static string EnglishLanguage
        {
            get
            {
                return ResourceManager.GetString("EnglishLanguage", resourceCulture);
            }
        }
        public static string ErpDataHeader1
        {
            get
            {
                return ResourceManager.GetString("ErpDataHeader1", resourceCulture);
            }
        }
        public static string ErpDataHeader2
        {
            get
            {
                return ResourceManager.GetString("ErpDataHeader2", resourceCulture);
            }
        }
        public static string ErpDataHeader3
        {
            get
            {
                return ResourceManager.GetString("ErpDataHeader3", resourceCulture);
            }
        }
        public static string ERPLimitWarning2016
        {
            get
            {
                return ResourceManager.GetString("ERPLimitWarning2016", resourceCulture);
            }
        }
        public static string ERPLimitWarning2018
        {
            get
            {
                return ResourceManager.GetString("ERPLimitWarning2018", resourceCulture);
            }
        }
        public static string ESUCHComponents
        {
            get
            {
                return ResourceManager.GetString("ESUCHComponents", resourceCulture);
            }
        }
        public static string ESUCHScheme
        {
            get
            {
                return ResourceManager.GetString("ESUCHScheme", resourceCulture);
            }
        }
        public static string ESUComponents
        {
            get
            {
                return ResourceManager.GetString("ESUComponents", resourceCulture);
            }
        }
        public static string ESUScheme
        {
            get
            {
                return ResourceManager.GetString("ESUScheme", resourceCulture);
            }
        }
        public static string EvaporationTemperature
        {
            get
            {
                return ResourceManager.GetString("EvaporationTemperature", resourceCulture);
            }
        }
        public static string ExchangersHeader
        {
            get
            {
                return ResourceManager.GetString("ExchangersHeader", resourceCulture);
            }
        }
        public static string ExchangersItem1
        {
            get
            {
                return ResourceManager.GetString("ExchangersItem1", resourceCulture);
            }
        }
        public static string ExchangersItem2
        {
            get
            {
                return ResourceManager.GetString("ExchangersItem2", resourceCulture);
            }
        }
        public static string ExchangersItem3
        {
            get
            {
                return ResourceManager.GetString("ExchangersItem3", resourceCulture);
            }
        }
        public static string ExhaustInputRelativeHumidity
        {
            get
            {
                return ResourceManager.GetString("ExhaustInputRelativeHumidity", resourceCulture);
            }
        }
        public static string ExhaustInputTemperature
        {
            get
            {
                return ResourceManager.GetString("ExhaustInputTemperature", resourceCulture);
            }
        }
        public static string ExhaustOutputRelativeHumidity
        {
            get
            {
                return ResourceManager.GetString("ExhaustOutputRelativeHumidity", resourceCulture);
            }
        }
        public static string ExhaustOutputTemperature
        {
            get
            {
                return ResourceManager.GetString("ExhaustOutputTemperature", resourceCulture);
            }
        }
        public static string ExportSchemaToDxf
        {
            get
            {
                return ResourceManager.GetString("ExportSchemaToDxf", resourceCulture);
            }
        }
        public static string ExteriorDesignHeader
        {
            get
            {
                return ResourceManager.GetString("ExteriorDesignHeader", resourceCulture);
            }
        }
        public static string Failed
        {
            get
            {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }
        public static string FanPressureCharacteristic
        {
            get
            {
                return ResourceManager.GetString("FanPressureCharacteristic", resourceCulture);
            }
        }
        public static string FanQuantityFormat
        {
            get
            {
                return ResourceManager.GetString("FanQuantityFormat", resourceCulture);
            }
        }
        public static string FC_AccumulatedSoot
        {
            get
            {
                return ResourceManager.GetString("FC_AccumulatedSoot", resourceCulture);
            }
        }
        public static string FC_CementDust
        {
            get
            {
                return ResourceManager.GetString("FC_CementDust", resourceCulture);
            }
        }
        public static string FC_CementDust_FineFraction
        {
            get
            {
                return ResourceManager.GetString("FC_CementDust_FineFraction", resourceCulture);
            }
        }
        public static string FC_F_Description
        {
            get
            {
                return ResourceManager.GetString("FC_F_Description", resourceCulture);
            }
        }
        public static string FC_F5_Recomendation
        {
            get
            {
                return ResourceManager.GetString("FC_F5_Recomendation", resourceCulture);
            }
        }
        public static string FC_F5_Recomendation2
        {
            get
            {
                return ResourceManager.GetString("FC_F5_Recomendation2", resourceCulture);
            }
        }
        public static string FC_F7F8_Recomendation
        {
            get
            {
                return ResourceManager.GetString("FC_F7F8_Recomendation", resourceCulture);
            }
        }
        public static string FC_F7F8_Recomendation2
        {
            get
            {
                return ResourceManager.GetString("FC_F7F8_Recomendation2", resourceCulture);
            }
        }
        public static string FC_F7F8_Recomendation3
        {
            get
            {
                return ResourceManager.GetString("FC_F7F8_Recomendation3", resourceCulture);
            }
        }
        public static string FC_FilteredObjects
        {
            get
            {
                return ResourceManager.GetString("FC_FilteredObjects", resourceCulture);
            }
        }
        public static string FC_FlowerPollen
        {
            get
            {
                return ResourceManager.GetString("FC_FlowerPollen", resourceCulture);
            }
        }
        public static string FC_FlyAsh
        {
            get
            {
                return ResourceManager.GetString("FC_FlyAsh", resourceCulture);
            }
        }
        public static string FC_Fog
        {
            get
            {
                return ResourceManager.GetString("FC_Fog", resourceCulture);
            }
        }
        public static string FC_G_Description
        {
            get
            {
                return ResourceManager.GetString("FC_G_Description", resourceCulture);
            }
        }
        public static string FC_G1G2_Recomendation
        {
            get
            {
                return ResourceManager.GetString("FC_G1G2_Recomendation", resourceCulture);
            }
        }
        public static string FC_G3G4_Recomendation
        {
            get
            {
                return ResourceManager.GetString("FC_G3G4_Recomendation", resourceCulture);
            }
        }
        public static string FC_G3G4_Recomendation2
        {
            get
            {
                return ResourceManager.GetString("FC_G3G4_Recomendation2", resourceCulture);
            }
        }
        public static string FC_G3G4_Recomendation3
        {
            get
            {
                return ResourceManager.GetString("FC_G3G4_Recomendation3", resourceCulture);
            }
        }
        public static string FC_G3G4_Recomendation4
        {
            get
            {
                return ResourceManager.GetString("FC_G3G4_Recomendation4", resourceCulture);
            }
        }
        public static string FC_Hair
        {
            get
            {
                return ResourceManager.GetString("FC_Hair", resourceCulture);
            }
        }
        public static string FC_Insect
        {
            get
            {
                return ResourceManager.GetString("FC_Insect", resourceCulture);
            }
        }
        public static string FC_Leafs
        {
            get
            {
                return ResourceManager.GetString("FC_Leafs", resourceCulture);
            }
        }
        public static string FC_PM25Dust
        {
            get
            {
                return ResourceManager.GetString("FC_PM25Dust", resourceCulture);
            }
        }
        public static string FC_Pollen
        {
            get
            {
                return ResourceManager.GetString("FC_Pollen", resourceCulture);
            }
        }
        public static string FC_RecomendedUsage
        {
            get
            {
                return ResourceManager.GetString("FC_RecomendedUsage", resourceCulture);
            }
        }
        public static string FC_Sand
        {
            get
            {
                return ResourceManager.GetString("FC_Sand", resourceCulture);
            }
        }
        public static string FC_Spores
        {
            get
            {
                return ResourceManager.GetString("FC_Spores", resourceCulture);
            }
        }
        public static string FC_TextilFibers
        {
            get
            {
                return ResourceManager.GetString("FC_TextilFibers", resourceCulture);
            }
        }
        public static string FC_TheParticlesThatCauseStainsOrDust
        {
            get
            {
                return ResourceManager.GetString("FC_TheParticlesThatCauseStainsOrDust", resourceCulture);
            }
        }
        public static string FC_TheSoCalledDustThroughTheLungs
        {
            get
            {
                return ResourceManager.GetString("FC_TheSoCalledDustThroughTheLungs", resourceCulture);
            }
        }
        public static string FC_WaterDrops
        {
            get
            {
                return ResourceManager.GetString("FC_WaterDrops", resourceCulture);
            }
        }
        public static string FilterCondition
        {
            get
            {
                return ResourceManager.GetString("FilterCondition", resourceCulture);
            }
        }
        public static string FilterHeader
        {
            get
            {
                return ResourceManager.GetString("FilterHeader", resourceCulture);
            }
        }
        public static string FilterItem1
        {
            get
            {
                return ResourceManager.GetString("FilterItem1", resourceCulture);
            }
        }
        public static string FilterType
        {
            get
            {
                return ResourceManager.GetString("FilterType", resourceCulture);
            }
        }
        public static string FiltrationClassF5_Description
        {
            get
            {
                return ResourceManager.GetString("FiltrationClassF5_Description", resourceCulture);
            }
        }
        public static string FiltrationClassF7_Description
        {
            get
            {
                return ResourceManager.GetString("FiltrationClassF7_Description", resourceCulture);
            }
        }
        public static string FiltrationClassG4_Description
        {
            get
            {
                return ResourceManager.GetString("FiltrationClassG4_Description", resourceCulture);
            }
        }
        public static string FlangeConnectors_Group
        {
            get
            {
                return ResourceManager.GetString("FlangeConnectors_Group", resourceCulture);
            }
        }
        public static string FlowsConditions_Text
        {
            get
            {
                return ResourceManager.GetString("FlowsConditions_Text", resourceCulture);
            }
        }
        public static string HasToBeOrderedSeparately
        {
            get
            {
                return ResourceManager.GetString("HasToBeOrderedSeparately", resourceCulture);
            }
        }
        public static string HeaterMixWarning
        {
            get
            {
                return ResourceManager.GetString("HeaterMixWarning", resourceCulture);
            }
        }
        public static string Heating_RequestedTemperatureWasNotReached
        {
            get
            {
                return ResourceManager.GetString("Heating_RequestedTemperatureWasNotReached", resourceCulture);
            }
        }
        public static string HeatingCondition
        {
            get
            {
                return ResourceManager.GetString("HeatingCondition", resourceCulture);
            }
        }
        public static string HVAC_AccessoriesPriceSum
        {
            get
            {
                return ResourceManager.GetString("HVAC_AccessoriesPriceSum", resourceCulture);
            }
        }
        public static string HVAC_Unit
        {
            get
            {
                return ResourceManager.GetString("HVAC_Unit", resourceCulture);
            }
        }
        public static string HVAC_UnitWithoutregulationPriceSum
        {
            get
            {
                return ResourceManager.GetString("HVAC_UnitWithoutregulationPriceSum", resourceCulture);
            }
        }
        public static string HVAC_UnitWithRegulationPriceSum
        {
            get
            {
                return ResourceManager.GetString("HVAC_UnitWithRegulationPriceSum", resourceCulture);
            }
        }
        public static string HVACAccessories
        {
            get
            {
                return ResourceManager.GetString("HVACAccessories", resourceCulture);
            }
        }
        public static string HVACUnitProperties
        {
            get
            {
                return ResourceManager.GetString("HVACUnitProperties", resourceCulture);
            }
        }
        public static string InitialUnitSettings
        {
            get
            {
                return ResourceManager.GetString("InitialUnitSettings", resourceCulture);
            }
        }
        public static string InletInputFlowSpeed
        {
            get
            {
                return ResourceManager.GetString("InletInputFlowSpeed", resourceCulture);
            }
        }
        public static string InletInputPortName
        {
            get
            {
                return ResourceManager.GetString("InletInputPortName", resourceCulture);
            }
        }
        public static string InletInputPortShortcut
        {
            get
            {
                return ResourceManager.GetString("InletInputPortShortcut", resourceCulture);
            }
        }
        public static string InletInputRelativeHumidity
        {
            get
            {
                return ResourceManager.GetString("InletInputRelativeHumidity", resourceCulture);
            }
        }
        public static string InletInputTemperature
        {
            get
            {
                return ResourceManager.GetString("InletInputTemperature", resourceCulture);
            }
        }
        public static string InletOutputPortName
        {
            get
            {
                return ResourceManager.GetString("InletOutputPortName", resourceCulture);
            }
        }
        public static string InletOutputPortShortcut
        {
            get
            {
                return ResourceManager.GetString("InletOutputPortShortcut", resourceCulture);
            }
        }
        public static string InletOutputRelativeHumidity
        {
            get
            {
                return ResourceManager.GetString("InletOutputRelativeHumidity", resourceCulture);
            }
        }
        public static string InletOutputTemperature
        {
            get
            {
                return ResourceManager.GetString("InletOutputTemperature", resourceCulture);
            }
        }
        public static string InletUnit
        {
            get
            {
                return ResourceManager.GetString("InletUnit", resourceCulture);
            }
        }
        public static string InputRelativeHumidity
        {
            get
            {
                return ResourceManager.GetString("InputRelativeHumidity", resourceCulture);
            }
        }
        public static string InputTemperature
        {
            get
            {
                return ResourceManager.GetString("InputTemperature", resourceCulture);
            }
        }
        public static string InvalidCondition
        {
            get
            {
                return ResourceManager.GetString("InvalidCondition", resourceCulture);
            }
        }
        public static string IzoView
        {
            get
            {
                return ResourceManager.GetString("IzoView", resourceCulture);
            }
        }
        public static string LacqueredDesignHeader
        {
            get
            {
                return ResourceManager.GetString("LacqueredDesignHeader", resourceCulture);
            }
        }
        public static string LacqueredDesignItem1
        {
            get
            {
                return ResourceManager.GetString("LacqueredDesignItem1", resourceCulture);
            }
        }
        public static string LacqueredDesignItem2
        {
            get
            {
                return ResourceManager.GetString("LacqueredDesignItem2", resourceCulture);
            }
        }
        public static string LCDDisplayCable
        {
            get
            {
                return ResourceManager.GetString("LCDDisplayCable", resourceCulture);
            }
        }
        public static string DorretixCoilLicenceFileDownloadFailed
        {
            get
            {
                return ResourceManager.GetString("DorretixCoilLicenceFileDownloadFailed", resourceCulture);
            }
        }
        public static string DorretixCoilLicenceReadyToInstall
        {
            get
            {
                return ResourceManager.GetString("DorretixCoilLicenceReadyToInstall", resourceCulture);
            }
        }
        public static string LinearPowerRegulation
        {
            get
            {
                return ResourceManager.GetString("LinearPowerRegulation", resourceCulture);
            }
        }
        public static string LiquidTemperature
        {
            get
            {
                return ResourceManager.GetString("LiquidTemperature", resourceCulture);
            }
        }
        public static string Login
        {
            get
            {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        public static string MainCable
        {
            get
            {
                return ResourceManager.GetString("MainCable", resourceCulture);
            }
        }
        public static string MainCurrent_Report
        {
            get
            {
                return ResourceManager.GetString("MainCurrent_Report", resourceCulture);
            }
        }
        public static string MAR_ControlUnit
        {
            get
            {
                return ResourceManager.GetString("MAR_ControlUnit", resourceCulture);
            }
        }
        public static string MaR_Memo1
        {
            get
            {
                return ResourceManager.GetString("MaR_Memo1", resourceCulture);
            }
        }
        public static string MaR_Memo2
        {
            get
            {
                return ResourceManager.GetString("MaR_Memo2", resourceCulture);
            }
        }
        public static string MaR_Memo3
        {
            get
            {
                return ResourceManager.GetString("MaR_Memo3", resourceCulture);
            }
        }
        public static string MaR_Memo4
        {
            get
            {
                return ResourceManager.GetString("MaR_Memo4", resourceCulture);
            }
        }
        public static string MAR_Text
        {
            get
            {
                return ResourceManager.GetString("MAR_Text", resourceCulture);
            }
        }
        public static string MAR_TextPriceSum
        {
            get
            {
                return ResourceManager.GetString("MAR_TextPriceSum", resourceCulture);
            }
        }
        public static string MARProperties
        {
            get
            {
                return ResourceManager.GetString("MARProperties", resourceCulture);
            }
        }
        public static string MaximalStaticPressure
        {
            get
            {
                return ResourceManager.GetString("MaximalStaticPressure", resourceCulture);
            }
        }
        public static string MaximalVolumeFlow
        {
            get
            {
                return ResourceManager.GetString("MaximalVolumeFlow", resourceCulture);
            }
        }
        public static string Message_RegulatorUpdated
        {
            get
            {
                return ResourceManager.GetString("Message_RegulatorUpdated", resourceCulture);
            }
        }
        public static string Message_WaterMixingValveUpdated
        {
            get
            {
                return ResourceManager.GetString("Message_WaterMixingValveUpdated", resourceCulture);
            }
        }
        public static string MiniRegLCDDisplayCable
        {
            get
            {
                return ResourceManager.GetString("MiniRegLCDDisplayCable", resourceCulture);
            }
        }
        public static string MiniRegMainCurrent_Report
        {
            get
            {
                return ResourceManager.GetString("MiniRegMainCurrent_Report", resourceCulture);
            }
        }
        public static string MotorHeader
        {
            get
            {
                return ResourceManager.GetString("MotorHeader", resourceCulture);
            }
        }
        public static string MotorItem1
        {
            get
            {
                return ResourceManager.GetString("MotorItem1", resourceCulture);
            }
        }
        public static string MotorItem2
        {
            get
            {
                return ResourceManager.GetString("MotorItem2", resourceCulture);
            }
        }
        public static string Never
        {
            get
            {
                return ResourceManager.GetString("Never", resourceCulture);
            }
        }
        public static string NewProductWizard
        {
            get
            {
                return ResourceManager.GetString("NewProductWizard", resourceCulture);
            }
        }
        public static string NewUnitWizard
        {
            get
            {
                return ResourceManager.GetString("NewUnitWizard", resourceCulture);
            }
        }
        public static string NewUnitWizard_KindOfNewUnitSelection
        {
            get
            {
                return ResourceManager.GetString("NewUnitWizard_KindOfNewUnitSelection", resourceCulture);
            }
        }
        public static string NewUnitWizard_NewUnit
        {
            get
            {
                return ResourceManager.GetString("NewUnitWizard_NewUnit", resourceCulture);
            }
        }
        public static string NewUnitWizard_SelectionOfConfiguredUnit
        {
            get
            {
                return ResourceManager.GetString("NewUnitWizard_SelectionOfConfiguredUnit", resourceCulture);
            }
        }
        public static string NewUnitWizard_UnitName
        {
            get
            {
                return ResourceManager.GetString("NewUnitWizard_UnitName", resourceCulture);
            }
        }
        public static string NoActuator_Text
        {
            get
            {
                return ResourceManager.GetString("NoActuator_Text", resourceCulture);
            }
        }
        public static string NoCondensationUnitIsUsableWarning
        {
            get
            {
                return ResourceManager.GetString("NoCondensationUnitIsUsableWarning", resourceCulture);
            }
        }
        public static string NoCooler_Text
        {
            get
            {
                return ResourceManager.GetString("NoCooler_Text", resourceCulture);
            }
        }
        public static string NoFilter_Text
        {
            get
            {
                return ResourceManager.GetString("NoFilter_Text", resourceCulture);
            }
        }
        public static string NoFlangeConnector_Text
        {
            get
            {
                return ResourceManager.GetString("NoFlangeConnector_Text", resourceCulture);
            }
        }
        public static string NoHeater_Text
        {
            get
            {
                return ResourceManager.GetString("NoHeater_Text", resourceCulture);
            }
        }
        public static string NoiseCondition
        {
            get
            {
                return ResourceManager.GetString("NoiseCondition", resourceCulture);
            }
        }
        public static string NoiseSourceDistance
        {
            get
            {
                return ResourceManager.GetString("NoiseSourceDistance", resourceCulture);
            }
        }
        public static string NoiseSourcePosition
        {
            get
            {
                return ResourceManager.GetString("NoiseSourcePosition", resourceCulture);
            }
        }
        public static string NoLicence
        {
            get
            {
                return ResourceManager.GetString("NoLicence", resourceCulture);
            }
        }
        public static string NominalOutputPower
        {
            get
            {
                return ResourceManager.GetString("NominalOutputPower", resourceCulture);
            }
        }
        public static string NominalRevolutions
        {
            get
            {
                return ResourceManager.GetString("NominalRevolutions", resourceCulture);
            }
        }
        public static string NoProductSelected_Text
        {
            get
            {
                return ResourceManager.GetString("NoProductSelected_Text", resourceCulture);
            }
        }
        public static string NoRegulator_Text
        {
            get
            {
                return ResourceManager.GetString("NoRegulator_Text", resourceCulture);
            }
        }
        public static string NoRoof_Text
        {
            get
            {
                return ResourceManager.GetString("NoRoof_Text", resourceCulture);
            }
        }
        public static string NotCompliesERPLimits
        {
            get
            {
                return ResourceManager.GetString("NotCompliesERPLimits", resourceCulture);
            }
        }
        public static string NotPartOfDelivery
        {
            get
            {
                return ResourceManager.GetString("NotPartOfDelivery", resourceCulture);
            }
        }
        public static string NoUnitSelected_Text
        {
            get
            {
                return ResourceManager.GetString("NoUnitSelected_Text", resourceCulture);
            }
        }
        public static string NoWaterMixingValve_Text
        {
            get
            {
                return ResourceManager.GetString("NoWaterMixingValve_Text", resourceCulture);
            }
        }
        public static string NumberOfCircuits_Four
        {
            get
            {
                return ResourceManager.GetString("NumberOfCircuits_Four", resourceCulture);
            }
        }
        public static string NumberOfCircuits_One
        {
            get
            {
                return ResourceManager.GetString("NumberOfCircuits_One", resourceCulture);
            }
        }
        public static string NumberOfCircuits_Three
        {
            get
            {
                return ResourceManager.GetString("NumberOfCircuits_Three", resourceCulture);
            }
        }
        public static string NumberOfCircuits_Two
        {
            get
            {
                return ResourceManager.GetString("NumberOfCircuits_Two", resourceCulture);
            }
        }
        public static string NumberOfFans
        {
            get
            {
                return ResourceManager.GetString("NumberOfFans", resourceCulture);
            }
        }
        public static string OctaveBand
        {
            get
            {
                return ResourceManager.GetString("OctaveBand", resourceCulture);
            }
        }
        public static string OfferNumber
        {
            get
            {
                return ResourceManager.GetString("OfferNumber", resourceCulture);
            }
        }
        public static string OpeningDatabase
        {
            get
            {
                return ResourceManager.GetString("OpeningDatabase", resourceCulture);
            }
        }
        public static string OpenProject
        {
            get
            {
                return ResourceManager.GetString("OpenProject", resourceCulture);
            }
        }
        public static string OpenRecentProject
        {
            get
            {
                return ResourceManager.GetString("OpenRecentProject", resourceCulture);
            }
        }
        public static string OptionalUnitDesign
        {
            get
            {
                return ResourceManager.GetString("OptionalUnitDesign", resourceCulture);
            }
        }
        public static string OutletInputPortName
        {
            get
            {
                return ResourceManager.GetString("OutletInputPortName", resourceCulture);
            }
        }
        public static string OutletInputPortShortcut
        {
            get
            {
                return ResourceManager.GetString("OutletInputPortShortcut", resourceCulture);
            }
        }
        public static string OutletOutputFlowSpeed
        {
            get
            {
                return ResourceManager.GetString("OutletOutputFlowSpeed", resourceCulture);
            }
        }
        public static string OutletOutputPortName
        {
            get
            {
                return ResourceManager.GetString("OutletOutputPortName", resourceCulture);
            }
        }
        public static string OutletOutputPortShortcut
        {
            get
            {
                return ResourceManager.GetString("OutletOutputPortShortcut", resourceCulture);
            }
        }
        public static string OutletSameAsInlet
        {
            get
            {
                return ResourceManager.GetString("OutletSameAsInlet", resourceCulture);
            }
        }
        public static string OutputCompoundUnit
        {
            get
            {
                return ResourceManager.GetString("OutputCompoundUnit", resourceCulture);
            }
        }
        public static string OutputRelativeHumidity
        {
            get
            {
                return ResourceManager.GetString("OutputRelativeHumidity", resourceCulture);
            }
        }
        public static string OutputTemperature
        {
            get
            {
                return ResourceManager.GetString("OutputTemperature", resourceCulture);
            }
        }
        public static string OutputTemperatureOffLimits
        {
            get
            {
                return ResourceManager.GetString("OutputTemperatureOffLimits", resourceCulture);
            }
        }
        public static string Page
        {
            get
            {
                return ResourceManager.GetString("Page", resourceCulture);
            }
        }
        public static string PageMargin_BigMargin
        {
            get
            {
                return ResourceManager.GetString("PageMargin_BigMargin", resourceCulture);
            }
        }
        public static string PageMargin_NoMargin
        {
            get
            {
                return ResourceManager.GetString("PageMargin_NoMargin", resourceCulture);
            }
        }
        public static string PageMargin_SmallMargin
        {
            get
            {
                return ResourceManager.GetString("PageMargin_SmallMargin", resourceCulture);
            }
        }
        public static string PageThreeWizard_WaterCooler
        {
            get
            {
                return ResourceManager.GetString("PageThreeWizard_WaterCooler", resourceCulture);
            }
        }
        public static string PanelThickness
        {
            get
            {
                return ResourceManager.GetString("PanelThickness", resourceCulture);
            }
        }
        public static string Password2
        {
            get
            {
                return ResourceManager.GetString("Password2", resourceCulture);
            }
        }
        public static string PersistentBackupsFolder
        {
            get
            {
                return ResourceManager.GetString("PersistentBackupsFolder", resourceCulture);
            }
        }
        public static string PoolDesignHeader
        {
            get
            {
                return ResourceManager.GetString("PoolDesignHeader", resourceCulture);
            }
        }
        public static string PoolDesignItem1
        {
            get
            {
                return ResourceManager.GetString("PoolDesignItem1", resourceCulture);
            }
        }
        public static string PoolDesignItem2
        {
            get
            {
                return ResourceManager.GetString("PoolDesignItem2", resourceCulture);
            }
        }
        public static string PoolDesignItem3
        {
            get
            {
                return ResourceManager.GetString("PoolDesignItem3", resourceCulture);
            }
        }
        public static string PoolDesignItem4
        {
            get
            {
                return ResourceManager.GetString("PoolDesignItem4", resourceCulture);
            }
        }
        public static string PoolDesignItem5
        {
            get
            {
                return ResourceManager.GetString("PoolDesignItem5", resourceCulture);
            }
        }
        public static string PoolDesignItem6
        {
            get
            {
                return ResourceManager.GetString("PoolDesignItem6", resourceCulture);
            }
        }
        public static string PoolDesignItem7
        {
            get
            {
                return ResourceManager.GetString("PoolDesignItem7", resourceCulture);
            }
        }
        public static string PoolDesignItem8
        {
            get
            {
                return ResourceManager.GetString("PoolDesignItem8", resourceCulture);
            }
        }
        public static string PoolDesignItem9
        {
            get
            {
                return ResourceManager.GetString("PoolDesignItem9", resourceCulture);
            }
        }
        public static string PortCircle
        {
            get
            {
                return ResourceManager.GetString("PortCircle", resourceCulture);
            }
        }
        public static string PortRectangular
        {
            get
            {
                return ResourceManager.GetString("PortRectangular", resourceCulture);
            }
        }
        public static string PortsName
        {
            get
            {
                return ResourceManager.GetString("PortsName", resourceCulture);
            }
        }
        public static string PowerCableMemo
        {
            get
            {
                return ResourceManager.GetString("PowerCableMemo", resourceCulture);
            }
        }
        public static string PowerRegulationModule
        {
            get
            {
                return ResourceManager.GetString("PowerRegulationModule", resourceCulture);
            }
        }
        public static string PowerRegulationModuleIsAvailable
        {
            get
            {
                return ResourceManager.GetString("PowerRegulationModuleIsAvailable", resourceCulture);
            }
        }
        public static string PowerRegulationModuleIsNotAvailable
        {
            get
            {
                return ResourceManager.GetString("PowerRegulationModuleIsNotAvailable", resourceCulture);
            }
        }
        public static string PriceOffer
        {
            get
            {
                return ResourceManager.GetString("PriceOffer", resourceCulture);
            }
        }
        public static string PriceOnRequest
        {
            get
            {
                return ResourceManager.GetString("PriceOnRequest", resourceCulture);
            }
        }
        public static string PricesInfo_Text
        {
            get
            {
                return ResourceManager.GetString("PricesInfo_Text", resourceCulture);
            }
        }
        public static string PricesInfo_Text2
        {
            get
            {
                return ResourceManager.GetString("PricesInfo_Text2", resourceCulture);
            }
        }
        public static string PricesInfo_Text3
        {
            get
            {
                return ResourceManager.GetString("PricesInfo_Text3", resourceCulture);
            }
        }
        public static string PrintAll
        {
            get
            {
                return ResourceManager.GetString("PrintAll", resourceCulture);
            }
        }
        public static string PrintedPages
        {
            get
            {
                return ResourceManager.GetString("PrintedPages", resourceCulture);
            }
        }
        public static string PrintedUnits
        {
            get
            {
                return ResourceManager.GetString("PrintedUnits", resourceCulture);
            }
        }
        public static string PrintPreviewPageHeader
        {
            get
            {
                return ResourceManager.GetString("PrintPreviewPageHeader", resourceCulture);
            }
        }
        public static string ProductsGroups_Text
        {
            get
            {
                return ResourceManager.GetString("ProductsGroups_Text", resourceCulture);
            }
        }
        public static string ProductUnit
        {
            get
            {
                return ResourceManager.GetString("ProductUnit", resourceCulture);
            }
        }
        public static string Project_EnvironmentProperties
        {
            get
            {
                return ResourceManager.GetString("Project_EnvironmentProperties", resourceCulture);
            }
        }
        public static string Project_Name
        {
            get
            {
                return ResourceManager.GetString("Project_Name", resourceCulture);
            }
        }
        public static string ProjectEditor_DoYouReallyWantToDeleteTheSelectedComponent
        {
            get
            {
                return ResourceManager.GetString("ProjectEditor_DoYouReallyWantToDeleteTheSelectedComponent", resourceCulture);
            }
        }
        public static string ProjectEditor_DoYouReallyWantToDeleteTheSelectedUnit
        {
            get
            {
                return ResourceManager.GetString("ProjectEditor_DoYouReallyWantToDeleteTheSelectedUnit", resourceCulture);
            }
        }
        public static string ProjectEditor_PriceContextText
        {
            get
            {
                return ResourceManager.GetString("ProjectEditor_PriceContextText", resourceCulture);
            }
        }
        public static string ProjectProperties
        {
            get
            {
                return ResourceManager.GetString("ProjectProperties", resourceCulture);
            }
        }
        public static string Projects_DocumentTypeName
        {
            get
            {
                return ResourceManager.GetString("Projects_DocumentTypeName", resourceCulture);
            }
        }
        public static string ProtectionRoofHeader
        {
            get
            {
                return ResourceManager.GetString("ProtectionRoofHeader", resourceCulture);
            }
        }
        public static string ProtectionRoofItem1
        {
            get
            {
                return ResourceManager.GetString("ProtectionRoofItem1", resourceCulture);
            }
        }
        public static string ProtectionRoofItem2
        {
            get
            {
                return ResourceManager.GetString("ProtectionRoofItem2", resourceCulture);
            }
        }
        public static string ProtectionRoofItem3
        {
            get
            {
                return ResourceManager.GetString("ProtectionRoofItem3", resourceCulture);
            }
        }
        public static string ProtectionRoofItem4
        {
            get
            {
                return ResourceManager.GetString("ProtectionRoofItem4", resourceCulture);
            }
        }
        public static string RatedCurrent
        {
            get
            {
                return ResourceManager.GetString("RatedCurrent", resourceCulture);
            }
        }
        public static string RealValues
        {
            get
            {
                return ResourceManager.GetString("RealValues", resourceCulture);
            }
        }
        public static string RecommendedFinalPressureLoss
        {
            get
            {
                return ResourceManager.GetString("RecommendedFinalPressureLoss", resourceCulture);
            }
        }
        public static string RecuperationHeader
        {
            get
            {
                return ResourceManager.GetString("RecuperationHeader", resourceCulture);
            }
        }
        public static string RecuperationItem1
        {
            get
            {
                return ResourceManager.GetString("RecuperationItem1", resourceCulture);
            }
        }
        public static string RecuperationItem2
        {
            get
            {
                return ResourceManager.GetString("RecuperationItem2", resourceCulture);
            }
        }
        public static string RecuperationItem3
        {
            get
            {
                return ResourceManager.GetString("RecuperationItem3", resourceCulture);
            }
        }
        public static string RecuperationUnit
        {
            get
            {
                return ResourceManager.GetString("RecuperationUnit", resourceCulture);
            }
        }
        public static string RecuperatorReportOutletMemo
        {
            get
            {
                return ResourceManager.GetString("RecuperatorReportOutletMemo", resourceCulture);
            }
        }
        public static string RegulationBasicPropertiesText
        {
            get
            {
                return ResourceManager.GetString("RegulationBasicPropertiesText", resourceCulture);
            }
        }
        public static string RegulationCAV_Desription
        {
            get
            {
                return ResourceManager.GetString("RegulationCAV_Desription", resourceCulture);
            }
        }
        public static string RegulationCOP_Description
        {
            get
            {
                return ResourceManager.GetString("RegulationCOP_Description", resourceCulture);
            }
        }
        public static string RegulationSettingsItemText
        {
            get
            {
                return ResourceManager.GetString("RegulationSettingsItemText", resourceCulture);
            }
        }
        public static string RegulationVAV_Description
        {
            get
            {
                return ResourceManager.GetString("RegulationVAV_Description", resourceCulture);
            }
        }
        public static string RemoveComponent
        {
            get
            {
                return ResourceManager.GetString("RemoveComponent", resourceCulture);
            }
        }
        public static string RemoveUnit
        {
            get
            {
                return ResourceManager.GetString("RemoveUnit", resourceCulture);
            }
        }
        public static string Replace
        {
            get
            {
                return ResourceManager.GetString("Replace", resourceCulture);
            }
        }
        public static string ReplaceUnit
        {
            get
            {
                return ResourceManager.GetString("ReplaceUnit", resourceCulture);
            }
        }
        public static string Report_AmbienceNoiseComment
        {
            get
            {
                return ResourceManager.GetString("Report_AmbienceNoiseComment", resourceCulture);
            }
        }
        public static string Report_AmbienceNoiseTitle
        {
            get
            {
                return ResourceManager.GetString("Report_AmbienceNoiseTitle", resourceCulture);
            }
        }
        public static string Report_BasicData
        {
            get
            {
                return ResourceManager.GetString("Report_BasicData", resourceCulture);
            }
        }
        public static string Report_Components
        {
            get
            {
                return ResourceManager.GetString("Report_Components", resourceCulture);
            }
        }
        public static string Report_Dimensions
        {
            get
            {
                return ResourceManager.GetString("Report_Dimensions", resourceCulture);
            }
        }
        public static string Report_ERPTable
        {
            get
            {
                return ResourceManager.GetString("Report_ERPTable", resourceCulture);
            }
        }
        public static string Report_Graph
        {
            get
            {
                return ResourceManager.GetString("Report_Graph", resourceCulture);
            }
        }
        public static string Report_Graphs
        {
            get
            {
                return ResourceManager.GetString("Report_Graphs", resourceCulture);
            }
        }
        public static string Report_Heading
        {
            get
            {
                return ResourceManager.GetString("Report_Heading", resourceCulture);
            }
        }
        public static string Report_MainTitle
        {
            get
            {
                return ResourceManager.GetString("Report_MainTitle", resourceCulture);
            }
        }
        public static string Report_PortNoiseTitle
        {
            get
            {
                return ResourceManager.GetString("Report_PortNoiseTitle", resourceCulture);
            }
        }
        public static string Report_Ports
        {
            get
            {
                return ResourceManager.GetString("Report_Ports", resourceCulture);
            }
        }
        public static string Report_RegulatorDiagram
        {
            get
            {
                return ResourceManager.GetString("Report_RegulatorDiagram", resourceCulture);
            }
        }
        public static string Report_RevolutionsUnit
        {
            get
            {
                return ResourceManager.GetString("Report_RevolutionsUnit", resourceCulture);
            }
        }
        public static string Report_ShowDimensions
        {
            get
            {
                return ResourceManager.GetString("Report_ShowDimensions", resourceCulture);
            }
        }
        public static string Report_ShowHxDiagram
        {
            get
            {
                return ResourceManager.GetString("Report_ShowHxDiagram", resourceCulture);
            }
        }
        public static string Report_ShowIsoView
        {
            get
            {
                return ResourceManager.GetString("Report_ShowIsoView", resourceCulture);
            }
        }
        public static string Report_ShowLogo
        {
            get
            {
                return ResourceManager.GetString("Report_ShowLogo", resourceCulture);
            }
        }
        public static string Report_ShowNoiseGraphs
        {
            get
            {
                return ResourceManager.GetString("Report_ShowNoiseGraphs", resourceCulture);
            }
        }
        public static string Report_ShowOperatingPointGraphs
        {
            get
            {
                return ResourceManager.GetString("Report_ShowOperatingPointGraphs", resourceCulture);
            }
        }
        public static string Report_ShowQuotation
        {
            get
            {
                return ResourceManager.GetString("Report_ShowQuotation", resourceCulture);
            }
        }
        public static string Report_ShowRecuperationEfficiencyGraphs
        {
            get
            {
                return ResourceManager.GetString("Report_ShowRecuperationEfficiencyGraphs", resourceCulture);
            }
        }
        public static string Report_ShowSchema
        {
            get
            {
                return ResourceManager.GetString("Report_ShowSchema", resourceCulture);
            }
        }
        public static string Report_TotalSum
        {
            get
            {
                return ResourceManager.GetString("Report_TotalSum", resourceCulture);
            }
        }
        public static string Report_Type
        {
            get
            {
                return ResourceManager.GetString("Report_Type", resourceCulture);
            }
        }
        public static string Report_UnitSchema
        {
            get
            {
                return ResourceManager.GetString("Report_UnitSchema", resourceCulture);
            }
        }
        public static string Report_WaterCoolerWaterMixingValveDiagram
        {
            get
            {
                return ResourceManager.GetString("Report_WaterCoolerWaterMixingValveDiagram", resourceCulture);
            }
        }
        public static string Report_WaterHeaterWaterMixingValveDiagram
        {
            get
            {
                return ResourceManager.GetString("Report_WaterHeaterWaterMixingValveDiagram", resourceCulture);
            }
        }
        public static string ReportDigiregSize
        {
            get
            {
                return ResourceManager.GetString("ReportDigiregSize", resourceCulture);
            }
        }
        public static string ReportDigiregSizeExterior
        {
            get
            {
                return ResourceManager.GetString("ReportDigiregSizeExterior", resourceCulture);
            }
        }
        public static string RequestedValues
        {
            get
            {
                return ResourceManager.GetString("RequestedValues", resourceCulture);
            }
        }
        public static string ResidencyRecuperationUnit
        {
            get
            {
                return ResourceManager.GetString("ResidencyRecuperationUnit", resourceCulture);
            }
        }
        public static string ResidentialUnitsWarning
        {
            get
            {
                return ResourceManager.GetString("ResidentialUnitsWarning", resourceCulture);
            }
        }
        public static string RMR_TOP_WithoutRegulatorWarning
        {
            get
            {
                return ResourceManager.GetString("RMR_TOP_WithoutRegulatorWarning", resourceCulture);
            }
        }
        public static string RotorSealing_Contact_Description
        {
            get
            {
                return ResourceManager.GetString("RotorSealing_Contact_Description", resourceCulture);
            }
        }
        public static string RotorSealing_Contact_Description_RVTOP
        {
            get
            {
                return ResourceManager.GetString("RotorSealing_Contact_Description_RVTOP", resourceCulture);
            }
        }
        public static string RotorSealing_Contact_Header
        {
            get
            {
                return ResourceManager.GetString("RotorSealing_Contact_Header", resourceCulture);
            }
        }
        public static string RotorSealing_Labyrinth_Description
        {
            get
            {
                return ResourceManager.GetString("RotorSealing_Labyrinth_Description", resourceCulture);
            }
        }
        public static string RotorSealing_Labyrinth_Header
        {
            get
            {
                return ResourceManager.GetString("RotorSealing_Labyrinth_Header", resourceCulture);
            }
        }
        public static string SatisfiesERP2016
        {
            get
            {
                return ResourceManager.GetString("SatisfiesERP2016", resourceCulture);
            }
        }
        public static string SelectedAccessories
        {
            get
            {
                return ResourceManager.GetString("SelectedAccessories", resourceCulture);
            }
        }
        public static string SendingEmailFailed
        {
            get
            {
                return ResourceManager.GetString("SendingEmailFailed", resourceCulture);
            }
        }
        public static string SendingEmailSucceded
        {
            get
            {
                return ResourceManager.GetString("SendingEmailSucceded", resourceCulture);
            }
        }
        public static string SendToDTB
        {
            get
            {
                return ResourceManager.GetString("SendToDTB", resourceCulture);
            }
        }
        public static string ShortTechnicalDescription
        {
            get
            {
                return ResourceManager.GetString("ShortTechnicalDescription", resourceCulture);
            }
        }
        public static string Signature
        {
            get
            {
                return ResourceManager.GetString("Signature", resourceCulture);
            }
        }
        public static string SiphonMemo
        {
            get
            {
                return ResourceManager.GetString("SiphonMemo", resourceCulture);
            }
        }
        public static string SiphonWarning
        {
            get
            {
                return ResourceManager.GetString("SiphonWarning", resourceCulture);
            }
        }
        public static string SlovakLanguage
        {
            get
            {
                return ResourceManager.GetString("SlovakLanguage", resourceCulture);
            }
        }
        public static string SpecificationConfirmationHeader
        {
            get
            {
                return ResourceManager.GetString("SpecificationConfirmationHeader", resourceCulture);
            }
        }
        public static string SpecificationConfirmationName
        {
            get
            {
                return ResourceManager.GetString("SpecificationConfirmationName", resourceCulture);
            }
        }
        public static string SPMAGHeader
        {
            get
            {
                return ResourceManager.GetString("SPMAGHeader", resourceCulture);
            }
        }
        public static string SPMAGItem1
        {
            get
            {
                return ResourceManager.GetString("SPMAGItem1", resourceCulture);
            }
        }
        public static string SPMAGItem2
        {
            get
            {
                return ResourceManager.GetString("SPMAGItem2", resourceCulture);
            }
        }
        public static string SPMAGItem3
        {
            get
            {
                return ResourceManager.GetString("SPMAGItem3", resourceCulture);
            }
        }
        public static string SPMAGItem4
        {
            get
            {
                return ResourceManager.GetString("SPMAGItem4", resourceCulture);
            }
        }
        public static string SPMAGItem5
        {
            get
            {
                return ResourceManager.GetString("SPMAGItem5", resourceCulture);
            }
        }
        public static string SPMAGItem6
        {
            get
            {
                return ResourceManager.GetString("SPMAGItem6", resourceCulture);
            }
        }
        public static string SPMAGItem7
        {
            get
            {
                return ResourceManager.GetString("SPMAGItem7", resourceCulture);
            }
        }
        public static string SPMAGItem8
        {
            get
            {
                return ResourceManager.GetString("SPMAGItem8", resourceCulture);
            }
        }
        public static string SPMAGItem9
        {
            get
            {
                return ResourceManager.GetString("SPMAGItem9", resourceCulture);
            }
        }
        public static string StandardDesignHeader
        {
            get
            {
                return ResourceManager.GetString("StandardDesignHeader", resourceCulture);
            }
        }
        public static string SummaryInformation
        {
            get
            {
                return ResourceManager.GetString("SummaryInformation", resourceCulture);
            }
        }
        public static string SummaryInformationOfWholeProject
        {
            get
            {
                return ResourceManager.GetString("SummaryInformationOfWholeProject", resourceCulture);
            }
        }
        public static string Summer
        {
            get
            {
                return ResourceManager.GetString("Summer", resourceCulture);
            }
        }
        public static string Support
        {
            get
            {
                return ResourceManager.GetString("Support", resourceCulture);
            }
        }
        public static string SynchronizeBranchFlows
        {
            get
            {
                return ResourceManager.GetString("SynchronizeBranchFlows", resourceCulture);
            }
        }
        public static string TableOfContent
        {
            get
            {
                return ResourceManager.GetString("TableOfContent", resourceCulture);
            }
        }
        public static string TemperatureGradient
        {
            get
            {
                return ResourceManager.GetString("TemperatureGradient", resourceCulture);
            }
        }
        public static string TemperatureInsideUnitOffLimits
        {
            get
            {
                return ResourceManager.GetString("TemperatureInsideUnitOffLimits", resourceCulture);
            }
        }
        public static string TemperatureRequested
        {
            get
            {
                return ResourceManager.GetString("TemperatureRequested", resourceCulture);
            }
        }
        public static string TitlePage
        {
            get
            {
                return ResourceManager.GetString("TitlePage", resourceCulture);
            }
        }
        public static string TotalCoolingPower
        {
            get
            {
                return ResourceManager.GetString("TotalCoolingPower", resourceCulture);
            }
        }
        public static string TotalHeatingPower
        {
            get
            {
                return ResourceManager.GetString("TotalHeatingPower", resourceCulture);
            }
        }
        public static string TotalPowerPerSingleCircuit
        {
            get
            {
                return ResourceManager.GetString("TotalPowerPerSingleCircuit", resourceCulture);
            }
        }
        public static string TransportModuleDimensions
        {
            get
            {
                return ResourceManager.GetString("TransportModuleDimensions", resourceCulture);
            }
        }
        public static string TransportModuleName
        {
            get
            {
                return ResourceManager.GetString("TransportModuleName", resourceCulture);
            }
        }
        public static string TransportModulesInfoHeader
        {
            get
            {
                return ResourceManager.GetString("TransportModulesInfoHeader", resourceCulture);
            }
        }
        public static string TransportModulesInfoText
        {
            get
            {
                return ResourceManager.GetString("TransportModulesInfoText", resourceCulture);
            }
        }
        public static string TransportModuleText
        {
            get
            {
                return ResourceManager.GetString("TransportModuleText", resourceCulture);
            }
        }
        public static string Unit
        {
            get
            {
                return ResourceManager.GetString("Unit", resourceCulture);
            }
        }
        public static string UnitCantContainRemoteControler
        {
            get
            {
                return ResourceManager.GetString("UnitCantContainRemoteControler", resourceCulture);
            }
        }
        public static string UnitCasingNoise
        {
            get
            {
                return ResourceManager.GetString("UnitCasingNoise", resourceCulture);
            }
        }
        public static string UnitCasingNoiseGraphTitle
        {
            get
            {
                return ResourceManager.GetString("UnitCasingNoiseGraphTitle", resourceCulture);
            }
        }
        public static string UnitCode
        {
            get
            {
                return ResourceManager.GetString("UnitCode", resourceCulture);
            }
        }
        public static string UnitComponents
        {
            get
            {
                return ResourceManager.GetString("UnitComponents", resourceCulture);
            }
        }
        public static string UnitComponentsProperties
        {
            get
            {
                return ResourceManager.GetString("UnitComponentsProperties", resourceCulture);
            }
        }
        public static string UnitConditions
        {
            get
            {
                return ResourceManager.GetString("UnitConditions", resourceCulture);
            }
        }
        public static string UnitHasToBeHorizontal
        {
            get
            {
                return ResourceManager.GetString("UnitHasToBeHorizontal", resourceCulture);
            }
        }
        public static string UnitHasToBeVertical
        {
            get
            {
                return ResourceManager.GetString("UnitHasToBeVertical", resourceCulture);
            }
        }
        public static string UnitHasToContain
        {
            get
            {
                return ResourceManager.GetString("UnitHasToContain", resourceCulture);
            }
        }
        public static string UnitHasToContainBypass
        {
            get
            {
                return ResourceManager.GetString("UnitHasToContainBypass", resourceCulture);
            }
        }
        public static string UnitHasToContainRemoteControler
        {
            get
            {
                return ResourceManager.GetString("UnitHasToContainRemoteControler", resourceCulture);
            }
        }
        public static string UnitHasToNotContain
        {
            get
            {
                return ResourceManager.GetString("UnitHasToNotContain", resourceCulture);
            }
        }
        public static string UnitHasToNotContainBypass
        {
            get
            {
                return ResourceManager.GetString("UnitHasToNotContainBypass", resourceCulture);
            }
        }
        public static string UnitName
        {
            get
            {
                return ResourceManager.GetString("UnitName", resourceCulture);
            }
        }
        public static string UnitPressureLoss
        {
            get
            {
                return ResourceManager.GetString("UnitPressureLoss", resourceCulture);
            }
        }
        public static string UnitProperties
        {
            get
            {
                return ResourceManager.GetString("UnitProperties", resourceCulture);
            }
        }
        public static string UnitTechnicalData
        {
            get
            {
                return ResourceManager.GetString("UnitTechnicalData", resourceCulture);
            }
        }
        public static string UnitType
        {
            get
            {
                return ResourceManager.GetString("UnitType", resourceCulture);
            }
        }
        public static string Unset_Text
        {
            get
            {
                return ResourceManager.GetString("Unset_Text", resourceCulture);
            }
        }
        public static string Update
        {
            get
            {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        public static string UpdateAvailable
        {
            get
            {
                return ResourceManager.GetString("UpdateAvailable", resourceCulture);
            }
        }
        public static string UpdateCanceled
        {
            get
            {
                return ResourceManager.GetString("UpdateCanceled", resourceCulture);
            }
        }
        public static string UpdateCheckFailed
        {
            get
            {
                return ResourceManager.GetString("UpdateCheckFailed", resourceCulture);
            }
        }
        public static string UpdateCheckInProgress
        {
            get
            {
                return ResourceManager.GetString("UpdateCheckInProgress", resourceCulture);
            }
        }
        public static string UpdateFinished
        {
            get
            {
                return ResourceManager.GetString("UpdateFinished", resourceCulture);
            }
        }
        public static string Updating
        {
            get
            {
                return ResourceManager.GetString("Updating", resourceCulture);
            }
        }
        public static string UpdatingOembatLibrary
        {
            get
            {
                return ResourceManager.GetString("UpdatingOembatLibrary", resourceCulture);
            }
        }
        public static string UsableComponents
        {
            get
            {
                return ResourceManager.GetString("UsableComponents", resourceCulture);
            }
        }
        public static string UsableUnits
        {
            get
            {
                return ResourceManager.GetString("UsableUnits", resourceCulture);
            }
        }
        public static string UserName
        {
            get
            {
                return ResourceManager.GetString("UserName", resourceCulture);
            }
        }
        public static string UserNameIsEmpty
        {
            get
            {
                return ResourceManager.GetString("UserNameIsEmpty", resourceCulture);
            }
        }
        public static string ValveSchemes
        {
            get
            {
                return ResourceManager.GetString("ValveSchemes", resourceCulture);
            }
        }
        public static string VentiCADAlreadyRunning
        {
            get
            {
                return ResourceManager.GetString("VentiCADAlreadyRunning", resourceCulture);
            }
        }
        public static string VersionIsUpToDate
        {
            get
            {
                return ResourceManager.GetString("VersionIsUpToDate", resourceCulture);
            }
        }
        public static string View_Name
        {
            get
            {
                return ResourceManager.GetString("View_Name", resourceCulture);
            }
        }
        public static string Voltage
        {
            get
            {
                return ResourceManager.GetString("Voltage", resourceCulture);
            }
        }
        public static string Warning
        {
            get
            {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        public static string Water
        {
            get
            {
                return ResourceManager.GetString("Water", resourceCulture);
            }
        }
        public static string WaterCoolerMixingValveMemo
        {
            get
            {
                return ResourceManager.GetString("WaterCoolerMixingValveMemo", resourceCulture);
            }
        }
        public static string WaterHeaterMixingValveMemo
        {
            get
            {
                return ResourceManager.GetString("WaterHeaterMixingValveMemo", resourceCulture);
            }
        }
        public static string WaterPressureGradient
        {
            get
            {
                return ResourceManager.GetString("WaterPressureGradient", resourceCulture);
            }
        }
        public static string WaterVolumeFlow
        {
            get
            {
                return ResourceManager.GetString("WaterVolumeFlow", resourceCulture);
            }
        }
        public static string WaterWithEthylGlycol
        {
            get
            {
                return ResourceManager.GetString("WaterWithEthylGlycol", resourceCulture);
            }
        }
        public static string WaterWithPropylenGlycol
        {
            get
            {
                return ResourceManager.GetString("WaterWithPropylenGlycol", resourceCulture);
            }
        }
        public static string Weight
        {
            get
            {
                return ResourceManager.GetString("Weight", resourceCulture);
            }
        }
        public static string WeightWithRoof
        {
            get
            {
                return ResourceManager.GetString("WeightWithRoof", resourceCulture);
            }
        }
        public static string Winter
        {
            get
            {
                return ResourceManager.GetString("Winter", resourceCulture);
            }
        }
        public static string WithoutRecuperation
        {
            get
            {
                return ResourceManager.GetString("WithoutRecuperation", resourceCulture);
            }
        }
    }
}
