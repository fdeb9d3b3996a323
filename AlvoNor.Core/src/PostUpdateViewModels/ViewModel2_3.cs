/*
 * Supplies the text for a notice shown after an update: a header, a numbered list of changes and a
 * footer, chosen in the constructor from the language of the culture that CultureSelector reports.
 * Only "cs", "sk" and "en" fill the properties; for any other language all three stay null. Each
 * setter hands the value, its name and a changed flag to the base class's SetValue. CreateItems
 * numbers each change, and the single registered command closes the view by navigating back.
 */
using System.Collections.Generic;
using System.Globalization;
using LorsaRa.Common;
using LorsaRa.Common.MVVM;

namespace AlvoNor.Core.PostUpdateViewModels
{
    /// <summary>
    /// Carries no model of its own (the generic argument is object); its state is the three text
    /// properties filled once at construction.
    /// </summary>
    public class ViewModel2_3 : SimpleViewModelBase<object>
    {
        /// <summary>
        /// Null until the constructor matches a handled language.
        /// </summary>
        List<string> _changes = default(List<string>);
        string _header = default(string);
        string _footer = default(string);

        /// <summary>
        /// The culture is read once here, so later culture changes do not affect text already set
        /// on this instance.
        /// </summary>
        public ViewModel2_3()
        {
            CultureInfo culture = CultureSelector.Instance.Culture;
            // Ordinal, case-sensitive match against the lowercase language part only, so any Czech
            // regional culture lands here.
            if (culture.TwoLetterISOLanguageName == "cs")
            {
                Header = "Vážení,\nděkujeme za instalaci generální aktualizace selekčního softwaru pro návrh a selekci jednotek Duovent® Compact DV, DV TOP a RV, Duovent® Modular DV, RV.\nVěříme, že změny v současné verzi přinesou vyšší komfort návrhu pro následné zpracování projektové dokumentace.\n\nNíže naleznete výběr hlavních novinek zahrnutých do této aktualizace:";

                // Ten items are passed, so CreateItems gives items 1 to 9 three spaces after the
                // number and item 10 two spaces.
                Changes = CreateItems(
                    "Změněno přiřazování regulace Digireg M1-Vx na M3-Vx pro VZT jednotky podlahové ve venkovním provedení „xP“ (DV 500, 800, 1200).",
                    "Přidáno varování: doporučení o použití vodního nebo el. předehřevu (funkce protimrazové ochrany rekuperátoru) při navrhované venkovní teplotě nižší než cca -8°C.",
                    "Zrušen údaj o typu chladiva u přímého výparníku, pokud je zakázán tisk kondenzační jednotky.",
                    "Opraveno chybné přiřazování manžet k VZT jednotce - DV 4200 (provedení „xP“, „xH“).",
                    "Odstraněno reverzibilní (B) umístění regulace na VZT jednotkách se všemi jejími funkcemi.",
                    "Změněny popisy jmenovitého proudu, výkonu a otáček u přívodních a odvodních ventilátorů na popisy při nominálním průtoku.",
                    "Odstraněn komunikační modul AHU-ZENDATRA_01.v1 vč. příslušných schémat. Ke všem typům KJ se bude přiřazovat modul AHU-ZENDATRA_02.v1.",
                    "Změněno přiřazování kondenzačních jednotek k přímým výparníkům pouze dle nominálního výkonu nezávisle na napájení VZT jednotky a KJ.",
                    "Upraven počet ovladačů při výběru nadřazeného systému ModBUS RTU.",
                    "Vylepšeno vykreslování modelu VZT jednotek.");

                Footer = "Pro následné dotazy prosím neváhejte kontaktovat naše obchodní zástupce, nebo využijte emailové komunikace na software@nordvent.example\n\nS úctou\n\nTým Nordvent";
            }
            else if (culture.TwoLetterISOLanguageName == "sk")
            {
                Header = "Vážení,\nďakujeme za inštaláciu generálnej aktualizácie selekčného softwaru pre návrh a selekciu jednotiek Duovent® Compact DV, DV TOP a RV, Duovent® Modular DV, RV.\n\nVeríme, že zmeny v súčasnej verzii prinesú vyšší komfort návrhu pri ďalšom spracovaní projektovej dokumentácie.\n\nNižšie nájdete výber hlavných noviniek zahrnutých v tejto aktualizácii:";

                Changes = CreateItems(
                    "Upravené priraďovanie regulácie Digireg M1-Vx na M3-Vx pre VZT jednotky podlahové vo vonkajšom prevedení „xP“ (DV 500, 800, 1200).",
                    "Pridané varovanie: odporúčania o použití vodného alebo el. predohrevu (funkcia protimrazovej ochrany rekuperátora) pri navrhovanej vonkajšej teplote nižšej ako cca -8°C.",
                    "Zrušený údaj o druhu chladiva u priameho výparníka, ak je zakázaný tlač kondenzačné jednotky.",
                    "Opravené chybné priraďovanie manžiet k VZT jednotke - DV 4200 (prevedenie „xP“, „xH“).",
                    "Odstránené reverzibilné (B) umiestnenie regulácie na VZT jednotkách so všetkými jej funkciami.",
                    "Zmenené popisy menovitého prúdu, výkonu a otáčok u prívodných a odvodných ventilátorov na popisy pri nominálnom prietoku.",
                    "Odstránený komunikačný modul AHU-ZENDATRA_01.v1 vr. príslušných schém. Ku všetkým typom KJ sa bude priraďovať modul AHU-ZENDATRA_02.v1.",
                    "Upravené priraďovanie kondenzačných jednotiek k priamym výparníkom iba podľa nominálneho výkonu nezávisle na napájanie VZT jednotky a KJ.",
                    "Upravený počet ovládačov pri výbere nadradeného systému MODBUS RTU.",
                    "Vylepšené vykresľovanie modelu VZT jednotiek.");

                Footer = "V prípade otázok prosím neváhajte kontaktovať našich obchodných zástupcov, alebo využijte emailovú komunikáciu na software@nordvent.example\n\nS úctou\nTím Nordvent";
            }
            else if (culture.TwoLetterISOLanguageName == "en")
            {
                Header = "Dear customers,\nthank you for installing the update of the selection software for design and selection of Duovent® Compact DV, DV TOP, RV and Duovent® Modular DV, RV units.\n\nWe believe that changes in the current version will bring greater design comfort for the subsequent processing of project documentation.\n\nBelow you can find the list of major new features included in this update:";

                Changes = CreateItems(
                    "Changed assignment of Digireg M1-Vx control to M3-Vx for floor HVAC units in outdoor version „xP“ (DV 500, 800, 1200).",
                    "Added warning: recommendation on the use of water or electric preheating (recuperator frost protection function) at the proposed outdoor temperature lower than approx. -8°C.",
                    "Refrigerant type information for direct evaporator is removed if condensing unit printing is disabled.",
                    "Fixed incorrect assignment of cuffs to the HVAC unit - DV 4200 (version „xP“, „xH“).",
                    "Removed reversible (B) location of control on HVAC units with all its functions.",
                    "Changed descriptions of rated current, power and speed for supply and exhaust fans to descriptions at nominal flow.",
                    "Removed communication module AHU-ZENDATRA_01.v1 incl. relevant schemes. The AHU-ZENDATRA_02.v1 module will be assigned to all KJ types.",
                    "Changed the assignment of condensing units to direct evaporators only according to the nominal power, independent of the power supply of the HVAC unit and KJ.",
                    "Adjusted the number of drivers when selecting the parent ModBUS RTU system.",
                    "Improved rendering of the HVAC unit model.");

                // The \n sequences split the footer into lines within one string.
                Footer = "If you have any questions please do not hesitate to contact our sales representatives or use email software@nordvent.example.\n\nRespectfully,\nNordvent s.r.o.";
            }
        }

        public string Header
        {
            get => _header;
            set
            {
                // String != compares content, so equal text yields a changed flag of false.
                SetValue(nameof(Header), _header != value, value, ref _header, true);
            }
        }

        public List<string> Changes
        {
            get => _changes;
            set
            {
                // List != compares references: a new list with identical items gives true, an
                // in-place edit of the current list reassigned gives false.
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
        /// Registers one command in the base class's Commands collection with OnClose as its
        /// handler and null as the third argument.
        /// </summary>
        protected override void InitCommands()
        {
            LorsaRa.Common.MVVM.Helper.AddCloseCommand(Commands, OnClose, null);
        }

        /// <summary>
        /// The only action offered; control returns through the base class's NavigateBack.
        /// </summary>
        void OnClose()
        {
            NavigateBack(true);
        }

        /// <summary>
        /// Returns a new list with one entry per argument in argument order, or an empty list when
        /// called with no arguments.
        /// </summary>
        static List<string> CreateItems(params string[] items)
        {
            List<string> list = new List<string>();
            for (int i = 0; i < items.Length; i++)
            {
                // Pads one-digit numbers with one more space than two-digit ones, so "1." plus
                // three spaces and "10." plus two spaces both put the text at the sixth character.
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
