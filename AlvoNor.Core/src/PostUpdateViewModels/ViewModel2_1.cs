/*
 * Supplies the text for a later post-update notice in the same way. The constructor reads the
 * language from the CultureSelector singleton once and assigns one of three hard-coded sets of
 * header, change list and footer through the property setters, each of which passes a changed flag
 * to SetValue. Nothing is computed: the view model only exposes the three properties and a close
 * command whose action navigates back. The change list mixes numbered items and sub-point strings
 * in one flat list, so anything that counts or numbers its entries sees each string as a separate
 * entry.
 */
using LorsaRa.Common;
using LorsaRa.Common.MVVM;
using System.Collections.Generic;

namespace AlvoNor.Core.PostUpdateViewModels
{
	/// <summary>
	/// Notice shown after a later update; same layout as the earlier notice, with its own change
	/// list.
	/// </summary>
	public class ViewModel2_1 : SimpleViewModelBase<object>
	{
		/// <summary>
		/// Backing fields, written only through the setters below. A culture other than cs, sk or
		/// en leaves all three null, so whatever binds to them gets null text and a null list.
		/// </summary>
		private List<string> _changes;
		private string _header;
		private string _footer;

		/// <summary>
		/// The texts are chosen once, from the culture that is current at construction. Later
		/// culture changes leave this instance's text as it is.
		/// </summary>
		public ViewModel2_1()
		{
			// Only Czech, Slovak and English are covered; other languages get no text at all.
			var language = CultureSelector.Instance.Culture;
			// Only the language part is matched, so any Czech regional culture lands here. A
			// culture such as the invariant one matches none of the three branches and falls
			// through with nothing set.
			if (language.TwoLetterISOLanguageName == "cs")
			{
				// The greeting here ends with a single newline, so the thanks sentence starts on
				// the very next line with no blank line between them.
				Header = "Vážení,\n" +
					"děkujeme za instalaci generální aktualizace selekčního softwaru pro návrh a selekci jednotek Duovent® Compact DV, DV TOP a RV, Duovent® Modular DV, RV.\n" +
					"Věříme, že změny v současné verzi přinesou vyšší komfort návrhu pro následné zpracování projektové dokumentace.\n\n" + 
					"Níže naleznete výběr hlavních novinek zahrnutých do této aktualizace:";
				// Entries starting with a tab and a dash are sub-points of item 8; they are plain
				// strings with no separate structure.
				Changes = new List<string>
				{
					"1.	Přidána nová řada kompaktních větracích jednotek s deskovým protiproudým rekuperátorem Duovent® Modular DV o výkonu do 14500m3/h splňující ErP 2018.",
					"2.	Přidána nová řada kompaktních větracích jednotek s rotačním těsným regenerátorem Duovent® Modular RV o výkonu do 13600m3 / h splňující ErP 2018.",
					"3.	Aktualizace uživatelského prostředí (vlastnosti zařízení).",
					"4.	Nová klasifikace filtračních tříd dle ISO 16890.",
					"5.	Oprava rozměrů hrdel u jednotek Duovent® Compact DV 1800-7800  pro varianty s bočními vývody (SUP, EHA).",
					"6.	Úprava výpočtových algoritmů pro chlazení.",
					"7.	Automatické osazování odvodů kondenzátu sifony SF-P 300 a SF-P 400 PR.",
					"8.	Úpravy tiskového výstupu:",
					"	-	nové rozvržení rozměrového výkresu (nárys, bokorys, půdorys, manipulační prostor)",
					"	-	Duovent® Modular DV a RV doplněny transportní moduly M1,M2,M3 (rozměry a hmotnosti)",
					"	-	ve volbě tisku stránek přidána možnost tisku samostatné stránky izometrie",
					"	-	na úvodní stránku přidán obsah",
					"	-	na stránce „souhrnné informace“ přidán odstavec součásti jednotky, pro možnou kontrolu kompletnosti dodávky",
					"9.	Grafické úpravy (kvalita zobrazení)"
				};
				// The footer puts a blank line (two newlines) after the contact sentence, then the
				// greeting and the signature, each separated by a blank line.
				Footer = "Pro následné dotazy prosím neváhejte kontaktovat naše obchodní zástupce, nebo využijte emailové komunikace na software@vendor.example\n\n" +
					"S úctou\n\n" +
					"Tým Alvonor Ventilátory";
			}
			else if (language.TwoLetterISOLanguageName == "sk")
			{
				// The Slovak branch mirrors the Czech one: a header whose greeting ends in a
				// single newline, the same 14-entry list layout, and a footer with the same
				// blank-line spacing.
				Header = "Vážení,\n" +
					"ďakujeme za inštaláciu generálnej aktualizácie selekčného softvéru pre návrh a selekciu jednotiek Duovent® Compact DV, DV TOP a RV, Duovent® Modular DV, RV.\n" +
					"Veríme, že zmeny v súčasnej verzii prinesú vyšší komfort návrhu pre následné spracovanie projektovej dokumentácie.\n\n" + 
					"Nižšie nájdete zoznam hlavných noviniek zahrnutých do tejto aktualizácie:";
				// The Slovak list must keep the same items and order as the Czech and English
				// lists.
				Changes = new List<string>
				{
					"1.	Pridaná nová rada kompaktných vetracích jednotiek s doskovým protiprúdovým rekuperátorom Duovent® Modular DV o výkone do 14500m3/h spĺňajúca ErP 2018.",
					"2.	Pridaná nová rada kompaktných vetracích jednotiek s rotačným tesným regenerátorom Duovent® Modular RV s výkonom do 13600m3/h spĺňajúca ErP 2018.",
					"3.	Aktualizácia užívateľského prostredia (vlastnosti zariadenia).",
					"4.	Nová klasifikácia filtračných tried podľa ISO 16890.",
					"5.	Oprava rozmerov hrdiel u jednotiek Duovent® Compact DV 1800-7800 pre varianty s bočnými vývodmi (SUP, EHA).",
					"6.	Úprava výpočtových algoritmov pre chladenie.",
					"7.	Automatické osadzovanie odvodov kondenzátu sifóny SF-P 300 a SF-P 400 PR.",
					"8.	Úpravy tlačového výstupu:",
					"	-	nové rozvrhnutie rozmerového výkresu (nárys, bokorys, pôdorys, manipulačný priestor)",
					"	-	Duovent® Modular DV a RV doplnené transportné moduly M1, M2, M3 (rozmery a hmotnosti)",
					"	-	vo voľbe tlače stránok pridaná možnosť tlače samostatnej stránky izometrie",
					"	-	na úvodnú stránku pridaný obsah",
					"	-	na stránke „súhrnné informácie“ pridaný odsek súčasti jednotky, pre možnú kontrolu kompletnosti dodávky",
					"9.	Grafické úpravy (kvalita zobrazenia)"
				};
				// The Slovak footer has the same spacing as the Czech one, so only the wording and
				// signature differ between the two.
				Footer = "S Vašimi otázkami a pripomienkami prosím kontaktujte našich obchodných zástupcov, alebo využite emailovú komunikáciu software@vendor.example\n\n" +
					"S úctou\n\n" +
					"Tím Alvonor ventilátory SK";
			}
			else if (language.TwoLetterISOLanguageName == "en")
			{
				// Unlike the Czech and Slovak headers, the English greeting is followed by a blank
				// line before the first sentence.
				Header = "Dears customers,\n\n" +
				"We appreciate your interest for update version of selection software VentiCAD intended for designing and selecting Duovent® Compact DV, DV TOP and RV, Duovent® Modular DV, RV.\n" +
				"We believe, that all changes were made will bring you higher design comfort and help for your further project plan placement.\n\n" +
				"Most important changes you can see below:";
				// The English list matches the other two item for item, sub-points included.
				Changes = new List<string>
				{
					"1.	Added a new range of compact ventilation units with counter flow heat exchanger Duovent® Modular DV with an output up to 14500m3/h fulfilling ErP 2018.",
					"2.	Added a new range of compact ventilation units with sealed rotational heat exchanger Duovent® Modular RV with an output of up to 13600m3/h fulfilling ErP 2018.",
					"3.	Update of user interface (device properties).",
					"4.	New classification of filtration classes according to ISO 16890.",
					"5.	Correction of flange sizes for Duovent® Compact DV 1800-7800 for side-outlet variants (SUP, EHA).",
					"6.	Update of cooling computation mechanism.",
					"7.	Automatic selection of condensate drain siphons SF-P 300 and SF-P 400 PR.",
					"8.	Updates of printed report:",
					"	-	new layout of dimensional drawing (front view, side view, floor plan, manipulation space)",
					"	-	Duovent® Modular DV and RV added with M1, M2, M3 transport modules (dimensions and weights)",
					"	-	the option to print a separate page with isometric view is added in the page print option",
					"	-	added table of content to the first page",
					"	-	on the „summary information“ page, a paragraph of the unit component is added to ease complete delivery check",
					"9.	Graphic update (Rendering quality)"
				};
				// The English footer keeps the same three blocks (contact sentence, greeting,
				// signature), each separated by a blank line.
				Footer = "For further information do not hesitate to contact our sales team or use direct email software@vendor.example\n\n" +
					"Yours sincerely\n\n" +
					"Alvonor Ventilátory team";
			}
		}
		//======================================================
		public string Header { get => _header; set => SetValue(nameof(Header), _header != value, value, ref _header); }
		/// <summary>
		/// Each branch assigns a new 14-entry list: nine numbered items plus five tab-and-dash
		/// sub-points under item 8, so Changes.Count is 14, not 9. The changed flag compares list
		/// references, so changing the current list in place raises nothing through this setter.
		/// </summary>
		public List<string> Changes { get => _changes; set => SetValue(nameof(Changes), (_changes != value), value, ref _changes); }
		/// <summary>
		/// Header and Footer compare as strings by value, so setting the same text again passes a
		/// false changed flag to SetValue.
		/// </summary>
		public string Footer { get => _footer; set => SetValue(nameof(Footer), _footer != value, value, ref _footer); }
		//======================================================
		protected override void InitCommands()
		{
			// The close command only returns to the previous view.
			LorsaRa.Common.MVVM.Helper.AddCloseCommand(Commands, OnClose);
		}
		//======================================================
		private void OnClose()
		{
			// Reached only through the close command that InitCommands registers. Nothing on this
			// instance is changed before navigating back.
			NavigateBack(true);
		}
		//======================================================
	}
}
