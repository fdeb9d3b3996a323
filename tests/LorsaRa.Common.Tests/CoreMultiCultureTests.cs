/*
 * Checks MultiCulture values, which hold one value per culture plus an invariant value. A lookup
 * walks from a specific culture to its parent and then to the invariant value, and Current follows
 * CurrentUICulture. A static predicate can mark stored values as defaults so they are skipped, and
 * the format helper builds a text per culture from multi-culture arguments.
 */
using System.Globalization;
using LorsaRa.Common.Collections;

namespace LorsaRa.Common.Tests
{
    public class CoreMultiCultureTests
    {
        [Fact]
        public void ValueIsReadInTwoCulturesWithFallbackToParentAndInvariant()
        {
            var text = new MultiCulture<string>("Fan");
            // Only the neutral "de" culture is set, so de-AT finds it through its parent, while
            // sk-SK has no entry on its chain and gets the invariant value.
            text.Set(CultureInfo.GetCultureInfo("de"), "Ventilator");

            Assert.Equal("Ventilator", text.GetValue(CultureInfo.GetCultureInfo("de-AT")));
            Assert.Equal("Fan", text.GetValue(CultureInfo.GetCultureInfo("sk-SK")));
            Assert.Equal("Fan", text.Value);

            // CurrentUICulture is changed for the test and restored in finally, so the tests that
            // run after it are not affected.
            var saved = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE");
                Assert.Equal("Ventilator", text.Current);
                CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");
                Assert.Equal("Fan", text.Current);
            }
            finally
            {
                CultureInfo.CurrentUICulture = saved;
            }
        }

        [Fact]
        public void ValuesTheDefaultPredicateRejectsFallBack()
        {
            var text = new MultiCulture<Uri>(new Uri("http://localhost/en"));
            text.Set(CultureInfo.GetCultureInfo("de"), new Uri("http://localhost/"));
            // IsDefaultPredicate is static for MultiCulture<Uri>, so it is reset in finally. While
            // it is set, the value stored for de counts as a default: HasValue reports false, and
            // GetValue falls back to the invariant value.
            MultiCulture<Uri>.IsDefaultPredicate = u => u == null || u.AbsolutePath == "/";
            try
            {
                Assert.Equal("/en", text.GetValue(CultureInfo.GetCultureInfo("de")).AbsolutePath);
                Assert.False(text.HasValue(CultureInfo.GetCultureInfo("de")));
            }
            finally
            {
                MultiCulture<Uri>.IsDefaultPredicate = null;
            }
        }

        [Fact]
        public void FormattedTextFollowsTheCultureOfItsArguments()
        {
            var name = new MultiCulture<string>("Current");
            name.Set(CultureInfo.GetCultureInfo("sk"), "Prúd");
            // The format is applied per culture: sk-SK takes the argument's sk text, while the
            // invariant culture takes its invariant text.
            var formatted = Collections.Helper.MultiCultureFormat("{0} (230V)", name);

            Assert.Equal("Prúd (230V)", formatted.GetValue(CultureInfo.GetCultureInfo("sk-SK")));
            Assert.Equal("Current (230V)", formatted.GetValue(CultureInfo.InvariantCulture));
            // CurrentOrDefault accepts a null receiver and returns null.
            Assert.Null(((IMultiCulture<string>)null).CurrentOrDefault());
        }
    }
}
