/*
 * Supplies the text for a notice shown after an update: a header, a numbered list of changes and a
 * footer. The constructor picks all three from the language of the culture that CultureSelector
 * reports. It checks the two-letter language name once, fills all three properties for "cs", "sk"
 * or "en", and leaves all three null for any other language. Each setter passes the new value, the
 * property name and a changed flag to the base class's SetValue. CreateItems numbers and pads each
 * change, and InitCommands registers a close command whose handler navigates back.
 */
using System.Collections.Generic;
using System.Globalization;
using LorsaRa.Common;
using LorsaRa.Common.MVVM;

namespace AlvoNor.Core.PostUpdateViewModels
{
    /// <summary>
    /// Has no input model of its own; the generic argument is object, and all state is the three
    /// text properties set once in the constructor.
    /// </summary>
    public class ViewModel2_2 : SimpleViewModelBase<object>
    {
        /// <summary>
        /// All three start null and stay null unless the constructor matches one of the three
        /// handled languages.
        /// </summary>
        List<string> _changes = default(List<string>);
        string _header = default(string);
        string _footer = default(string);

        /// <summary>
        /// Reads the culture once, so a culture change after construction does not alter the text
        /// of an existing instance.
        /// </summary>
        public ViewModel2_2()
        {
            CultureInfo culture = CultureSelector.Instance.Culture;
            // The comparison is ordinal and case-sensitive against the lowercase two-letter name,
            // so a regional culture such as cs-CZ still lands in this branch because only its
            // language part is compared.
            if (culture.TwoLetterISOLanguageName == "cs")
            {
                // Assigning through the property rather than the field sends the value through
                // SetValue; from null to text the changed flag is true.
                Header = "Vážení,\nděkujeme za instalaci generální aktualizace selekčního softwaru pro návrh a selekci jednotek Duovent® Compact DV, DV TOP a RV, Duovent® Modular DV, RV.\nVěříme, že změny v současné verzi přinesou vyšší komfort návrhu pro následné zpracování projektové dokumentace.\n\nNíže naleznete výběr hlavních novinek zahrnutých do této aktualizace:";

                // Thirteen items are passed, so CreateItems gives items 1 to 9 three spaces after
                // the number and items 10 to 13 two spaces.
                Changes = CreateItems(
                    "Přechod na novou verzi DLL vodních výměníků a výparníků.",
                    "K přímým výparníkům DX, DXr se bude přiřazovat dle celkového výkonu na okruh volitelná kondenzační jednotka s nejbližším vyšším nominálním výkonem.",
                    "Doplněna volba parametrů okruhů pro přímé výparníky DX, DXr a údaje o celkovém výkonu na jeden okruh.",
                    "Přidána možnost zadat tzv.samostatného výpočtu u výměníků „výpočet rezervy na výkon“.",
                    "K vodním chladičům je možnost přidat rozdělovací uzle ESUCH.",
                    "U vodních ohřívačů a chladičů se zobrazuje informace o typu média a objemu glykolu.",
                    "Dochází k rozlišení varování, pokud „požadovaná teplota nebyla dosažena“ – léto(chlazení), zima(ohřev).",
                    "Přidán export VZT schémat do DXF(pro oba režimy léto i zima).",
                    "Došlo ke změně rozměrů filtrů u jednotek DV 500, 800.",
                    "Byla odstraněna možnost volby regulace Minireg.",
                    "Rozšířeno zobrazení varování u výpočtu mimo rozsah ERP – nyní pro oba režimy léto i zima.",
                    "Úpravy tiskového výstupu: \n\t- možnost tisknout vše nebo zkrácený souhrnný technický popis\n\t- úpravy rozvržení rozměrového výkresu(nárys, bokorys, půdorys, manipulační prostor)\n\t- ve volbě tisku stránek přidána možnost tisku samostatného výpočtu, schéma zapojení směšovacích uzlů, kondenzační jednotky a výkazu výměr VZT jednotek.",
                    "Grafické úpravy(kvalita zobrazení).");

                // Embedded \n sequences split the footer into separate lines inside a single
                // string.
                Footer = "Pro následné dotazy prosím neváhejte kontaktovat naše obchodní zástupce, nebo využijte emailové komunikace na software@nordvent.example\n\nS úctou\n\nTým Nordvent";
            }
            else if (culture.TwoLetterISOLanguageName == "sk")
            {
                Header = "Vážení,\nďakujeme za inštaláciu generálnej aktualizácie selekčného softwaru pre návrh a selekciu jednotiek Duovent® Compact DV, DV TOP a RV, Duovent® Modular DV, RV.\n\nVeríme, že zmeny v súčasnej verzii prinesú vyšší komfort návrhu pri ďalšom spracovaní projektovej dokumentácie.\n\nNižšie nájdete výber hlavných noviniek zahrnutých v tejto aktualizácii:";

                Changes = CreateItems(
                    "Prechod na novú verziu DLL vodných výmenníkov a výparníkov.",
                    "K priamym výparníkom DX, DXr sa bude priraďovať, podľa celkového výkonu na okruh, voliteľná kondenzačná jednotka s najbližším vyšším nominálnym výkonom. ",
                    "Doplnená voľba parametrov okruhov pre priame výparníky DX, DXr a údaje o celkovom výkone na jeden okruh.",
                    "Pridaná možnosť zadať tzv. samostatného výpočtu pri výmenníkoch „výpočet rezervy na výkon“.",
                    "K vodným chladičom je možnosť pridať rozdeľovací uzol ESUCH.",
                    "Pri vodných ohrievačoch a chladičoch sa zobrazuje informácia o type média a objeme glykolu.",
                    "Dochádza k rozlíšeniu varovania, pokiaľ „požadovaná teplota nebola dosiahnutá“ – leto (chladenie), zima (ohrev).",
                    "Pridaný export VZT schém do DXF (pre obidva režimy leto aj zima).",
                    "Došlo ku zmene rozmerov filtrov pri jednotkách DV 500, 800.",
                    "Zrušila sa možnosť voľby regulácie Minireg.",
                    "Rozšírené zobrazenie varovania pri výpočte mimo rozsah ErP – teraz pre obidva režimy leto aj zima. ",
                    "Úprava tlačeného výstupu:- možnosť tlačiť všetko, alebo skrátený súhrnný technický popis\n\t- úprava rozvrhnutia rozmerového výkresu(nárys, bokorys, pôdorys, manipulačný priestor)\n\t- pri voľbe tlače stránok sa pridala možnosť tlače samostatného výpočtu, schémy zapojenia zmiešavacích uzlov, kondenzačnej jednotky a výkazu výmer VZT jednotiek.",
                    "Grafické úpravy (kvalita zobrazenia).");

                Footer = "V prípade otázok prosím neváhajte kontaktovať našich obchodných zástupcov, alebo využijte emailovú komunikáciu na software@nordvent.example\n\nS úctou\nTím Nordvent";
            }
            else if (culture.TwoLetterISOLanguageName == "en")
            {
                Header = "Dear customers,\nthank you for installing the update of the selection software for design and selection of Duovent® Compact DV, DV TOP, RV and Duovent® Modular DV, RV units.\n\nWe believe that changes in the current version will bring greater design comfort for the subsequent processing of project documentation.\n\nBelow you can find the list of major new features included in this update:";

                // Some items carry \n\t inside one string, so one numbered entry can hold indented
                // sub-lines without changing the numbering.
                Changes = CreateItems(
                    "Transition to a new version of the DLL files for water exchangers and expansion coils.",
                    "Optional condensing unit with the next higher nominal power according to the total power will be assigned to the circuit for direct expansion coils DX and DXr.",
                    "Added selection of circuit parameters for direct expansion coils DX and DXr and data on total power per circuit.",
                    "Added the possibility to enter the so-called separate calculation for exchangers „calculation of power reserve“.",
                    "It is possible to add ESUCH distributing nodes to water coolers.",
                    "For water heaters and water coolers, information on the type of medium and the volume of glycol is displayed.",
                    "Warnings are distinguished in case of the „required temperature has not been reached“ message - summer (cooling), winter (heating).",
                    "Added export of HVAC schemes to DXF (for both summer and winter modes).",
                    "Filter dimensions of the DV 500 and 800 units were changed.",
                    "The option to select Minireg control was removed.",
                    "Added extended warnings for calculations outside the scope of ERP - now for both summer and winter modes.",
                    "Print output adjustments:\n\t- the possibility to print complete or just abbreviated technical descriptions\n\t- adjustments to the layout of dimensional drawings(front view, side view, floor plan, handling space)\n\t- in the printing page options, added the possibility of printing a separate calculation, wiring diagram of mixing valves, condensing unit and report of measurements of units",
                    "Graphic adjustments (display quality)");

                Footer = "If you have any questions please do not hesitate to contact our sales representatives or use email software@nordvent.example.\n\nRespectfully,\nNordvent s.r.o.";
            }
        }

        public string Header
        {
            get => _header;
            set
            {
                // For strings, != compares content, so assigning equal text gives a changed flag
                // of false.
                SetValue(nameof(Header), _header != value, value, ref _header, true);
            }
        }

        public List<string> Changes
        {
            get => _changes;
            set
            {
                // For a List, != compares references: assigning a new list with the same items
                // gives true, while changing the current list in place and assigning it again
                // gives false.
                SetValue(nameof(Changes), _changes != value, value, ref _changes, true);
            }
        }

        public string Footer
        {
            get => _footer;
            set
            {
                SetValue(nameof(Footer), _footer != value, value, ref _footer, true);
            }
        }

        /// <summary>
        /// Adds one command to the base class's Commands collection, with OnClose as its handler
        /// and null as the third argument.
        /// </summary>
        protected override void InitCommands()
        {
            LorsaRa.Common.MVVM.Helper.AddCloseCommand(Commands, OnClose, null);
        }

        /// <summary>
        /// The only action this view model offers; it hands control back through the base class's
        /// NavigateBack.
        /// </summary>
        void OnClose()
        {
            NavigateBack(true);
        }

        /// <summary>
        /// Builds a new list with one string per argument, in argument order; with no arguments it
        /// returns an empty list.
        /// </summary>
        static List<string> CreateItems(params string[] items)
        {
            List<string> list = new List<string>();
            for (int i = 0; i < items.Length; i++)
            {
                // Index 0 to 8 means a one-digit number, which gets one more space than a
                // two-digit one so the text starts in the same column: "9." plus three spaces and
                // "10." plus two spaces are both five characters wide.
                if (i < 9)
                {
                    list.Add($"{i + 1}.   {items[i]}");
                }
                else
                {
                    list.Add($"{i + 1}.  {items[i]}");
                }
            }

            return list;
        }
    }
}
