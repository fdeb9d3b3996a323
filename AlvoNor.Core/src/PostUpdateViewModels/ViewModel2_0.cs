/*
 * Builds the text of a post-update notice once, in the constructor, from the language of the
 * culture the CultureSelector singleton holds at that moment. One of three hard-coded sets of
 * header, change list and footer is assigned through the property setters, so each assignment goes
 * through SetValue with a changed flag. InitCommands registers a close command with OnClose as its
 * action, and OnClose navigates back. The view model holds no other state and saves nothing.
 */
using LorsaRa.Common;
using LorsaRa.Common.MVVM;
using System;
using System.Collections.Generic;

namespace AlvoNor.Core.PostUpdateViewModels
{
	/// <summary>
	/// Notice shown after an update, with a header, a numbered list of changes and a footer in the
	/// current language.
	/// </summary>
	public class ViewModel2_0 : SimpleViewModelBase<object>
	{
		/// <summary>
		/// Backing fields for the three bindable properties. The constructor fills them only
		/// through the property setters, never by writing the fields directly.
		/// </summary>
		private List<string> _changes;
		private string _header;
		private string _footer;

		/// <summary>
		/// The language is read only here. If the culture changes after construction, Header,
		/// Changes and Footer stay as they are, so showing another language takes a new instance.
		/// </summary>
		public ViewModel2_0()
		{
			// Only Czech, Slovak and English are covered; any other language leaves Header,
			// Changes and Footer null.
			var language = CultureSelector.Instance.Culture;
			// TwoLetterISOLanguageName drops the region, so cs-CZ and plain cs both match. The
			// comparison is ordinal and case-sensitive, which works because these ISO codes come
			// back in lower case.
			if (language.TwoLetterISOLanguageName == "cs")
			{
				// The Czech, Slovak and English texts are kept separately, so a change to one list
				// must be made in all three.
				Header = "Vážení,\n\nDěkujeme za instalaci generální aktualizace selekčního softwaru pro návrh a selekci jednotek Duovent® Compact DV, DV TOP a RV.\n" +
				"Věříme, že změny v současné verzi přinesou vyšší komfort návrhu pro následné zpracování projektové dokumentace.\n\n" +
				"Níže naleznete výběr hlavních novinek zahrnutých do této aktualizace:";
				// Numbers and tabs are part of the strings; the list is shown as given and not
				// renumbered.
				Changes = new List<string>
				{
					"1.	Aktualizované rozměry a hmotnosti jednotek vzhledem k ErP 2018 u jednotek DV(vel. 500, 4200), DV TOP(vel.500 - 3600), RV(800 - 7800)",
					"2.	Změny připojovacích hrdel jednotek DV, DV TOP, RV",
					"3.	Změny proudění vzduchu u jednotek DV TOP(vel. 500, 1000)",
					"4.	Aktualizace výběru regulačního systému a zobrazení umístění na jednotce",
					"5.	Možnost otáčení modelu v izometrickém promítání",
					"6.	Rozšířená podoba tiskové úlohy",
					"7.	Úprava výpočtových algoritmů pro chlazení",
					"8.	Lokalizace prostředí – výpočtová kritéria",
					"9.	Požadované hodnoty vnitřního prostředí(zima / léto)",
					"10.	Rozšíření příslušenství – ČIDLA, PŘECHODY, TLUMÍCÍ MANŽETY"
				};
				Footer = "Pro následné dotazy prosím neváhejte kontaktovat naše obchodní zástupce, nebo využijte emailové komunikace na software@vendor.example\n" +
					"S úctou\n\n" +
					"Tým Alvonor Ventilátory";
			}
			else if (language.TwoLetterISOLanguageName == "sk")
			{
				// The Slovak branch has the same three parts as the Czech one, and its list also
				// has ten entries numbered 1 to 10.
				Header = "Vážení používatelia,\n\n" +
					"ďakujeme za inštaláciu generálnej aktualizácie selekčného softvéru pre návrh a výber jednotiek Duovent® Compact DV, DV TOP a RV.\n" +
					"Veríme, že zmeny v súčasnej verzii prinesú vyšší komfort návrhu pre následné spracovanie projektovej dokumentácie.\n\n" +
					"Nižšie nájdete zoznam hlavných noviniek zahrnutých do tejto aktualizácie:";
				Changes = new List<string>
				{
					"1.	Aktualizované rozmery a hmotnosti jednotiek vzhľadom na ErP 2018 pri jednotkách DV (veľ. 500, 4200), DV TOP (veľ.500 – 3600), RV (800 - 7800)",
					"2.	Zmeny pripojovacích hrdiel jednotiek DV, DV TOP, RV",
					"3.	Zmeny prúdenia vzduchu pri jednotkách DV TOP (veľ. 500, 1000)",
					"4.	Aktualizácia výberu regulačného systému a zobrazenie umiestnenia na jednotke",
					"5.	Možnosť otáčania modelu v izometrickom premietaní ",
					"6.	Rozšírená podoba tlačovej úlohy",
					"7.	Úprava výpočtových algoritmov pre chladenie",
					"8.	Lokalizácia prostredia – výpočtové kritéria",
					"9.	Požadované hodnoty vnútorného prostredia (zima/leto)",
					"10.	Rozšírenie príslušenstva – snímače, prechody, tlmiace manžety"
				};
				Footer = "S Vašimi otázkami a pripomienkami prosím kontaktujte našich obchodných zástupcov, alebo využite emailovú komunikáciu software@vendor.example\n\n" +
					"S úctou\n\n" +
					"Tím Alvonor ventilátory SK";
			}
			else if (language.TwoLetterISOLanguageName == "en")
			{
				// In English the header, list and footer come in the same order, and Changes.Count
				// is 10 in each of the three branches.
				Header = "Dears customers,\n\nWe appreciate your interest for update version of selection software VentiCAD intended for air handling unit Duovent® Compact DV, DV TOP and RV selection.\n" +
				"We believe, that all changes were made will bring you higher design comfort and help for your further project plan placement.\n\n" +
				"Most important changes you can see below:";
				Changes = new List<string>
				{
					"1.	New dimensions and weights of units due to Ecodesign requirement for units type DV (size 500, 4200), type DV TOP (size 500 - 3600), type RV (size 800 - 7800)",
					"2.	New dimension for units connection",
					"3.	Air stream direction changes for units type DV TOP (size 500, 1000) ",
					"4.	Control system selection update",
					"5.	Rotation of isometric model view ",
					"6.	New printing output ",
					"7.	Cooling calculation update ",
					"8.	Environment localization",
					"9.	Desired values of internal environment ",
					"10.	New accessories"
				};
				Footer = "For further information do not hesitate to contact our sales team or use direct email software@vendor.example\n\n" +
					"Yours sincerely\n\n" +
					"Alvonor Ventilátory team";
			}
		}
		//======================================================
		public string Header { get => _header; set => SetValue(nameof(Header), _header != value, value, ref _header); }
		/// <summary>
		/// List&lt;string&gt; has no overloaded != operator, so the changed flag compares
		/// references. Assigning a new list with the same items still counts as a change. Adding to
		/// or removing from the current list never reaches the setter or SetValue.
		/// </summary>
		public List<string> Changes { get => _changes; set => SetValue(nameof(Changes), (_changes != value), value, ref _changes); }
		/// <summary>
		/// Header and Footer use string !=, which compares by value, so assigning equal text passes
		/// a false changed flag.
		/// </summary>
		public string Footer { get => _footer; set => SetValue(nameof(Footer), _footer != value, value, ref _footer); }
		//======================================================
		protected override void InitCommands()
		{
			// Closing only navigates back; nothing is saved or remembered here.
			LorsaRa.Common.MVVM.Helper.AddCloseCommand(Commands, OnClose);
		}
		//======================================================
		private void OnClose()
		{
			// Runs only when the close command fires, and leaves Header, Changes and Footer
			// untouched.
			NavigateBack(true);
		}
		//======================================================
	}
}
