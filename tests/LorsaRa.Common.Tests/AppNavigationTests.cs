/*
 * Tests how NavigationService picks a handler by view-model type and how error message boxes work
 * before and after a display implementation is set. A lookup falls back to a registration for a
 * base type, the most derived registration wins, and an unregistered type gives null.
 */
using LorsaRa.Common.MVVM;

namespace LorsaRa.Common.Tests
{
    public class AppNavigationTests
    {
        private class DialogViewModel : SimpleViewModelBase<object>
        {
            protected override void InitCommands()
            {
            }
        }

        private class ReportDialogViewModel : DialogViewModel
        {
        }

        [Fact]
        public void NavigateTo_ReachesTheNavigationRegisteredForTheViewModelsBaseType()
        {
            var navigationService = new NavigationService();
            object shown = null;
            // Registered for the base type only; the derived view model below must still reach
            // this handler and be passed to it unchanged.
            navigationService.SetNavigation<DialogViewModel>(vm => { shown = vm; return true; });
            var viewModel = new ReportDialogViewModel();

            bool? result = navigationService.NavigateTo(viewModel, true);

            Assert.True(result);
            Assert.Same(viewModel, shown);
        }

        [Fact]
        public void NavigateTo_PrefersTheMostSpecificRegistration_AndAnswersNullWithoutOne()
        {
            var navigationService = new NavigationService();
            navigationService.SetNavigation<DialogViewModel>(vm => true);
            navigationService.SetNavigation<ReportDialogViewModel>(vm => false);

            Assert.False(navigationService.NavigateTo(new ReportDialogViewModel()));
            // A type with no registration anywhere gets null instead of an exception.
            Assert.Null(navigationService.NavigateTo(new object()));
        }

        [Fact]
        public void ShowErrorMessageBox_WithoutAView_GoesToTheImplementationSetLater()
        {
            var navigationService = new NavigationService();
            // Called before any display is set; it must not throw. The test only records what
            // reaches the implementation set afterwards.
            navigationService.ShowErrorMessageBox("logged only");
            MessageBoxData shown = null;
            navigationService.SetShowMessageBoxImplementation(data => { shown = data; return BradazaMessageBoxResult.OK; });

            navigationService.ShowErrorMessageBox("Failed");

            Assert.Equal("Failed", shown.Text);
            Assert.Equal(BradazaMessageBoxImage.Error, shown.Icon);
        }
    }
}
