using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.ViewModel;
using Xunit;

namespace Tests
{
    // The messages the view models send through IMessageBroker reach the receivers MainWindowViewModel
    // registers. RefreshTreeView (sent after an axis is disabled, or a node is lost) refreshes the tree items of
    // the axes (their view models can't be built here: AbstractViewModel names WPF types) and leaves the link's
    // connected state alone.
    [Collection("EtherCAT")]
    public class MainWindowMessageTests
    {
        [Fact]
        public void RefreshTreeViewMessageLeavesTheLinkConnected()
        {
            ServiceLocator.RegisterSingleton<IMessageBroker, MessageBroker>();
            var window = new MainWindowViewModel();
            window.DeviceConnected = true;

            ServiceLocator.Resolve<IMessageBroker>().NotifyColleagues(MessageEnum.RefreshTreeView.ToString(), false);

            Assert.True(window.DeviceConnected);
        }
    }
}
