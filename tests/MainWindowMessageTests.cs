using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.ViewModel;
using Xunit;

namespace Tests
{
    // The messages the view models send through IMessageBroker reach the receivers MainWindowViewModel
    // registers; the tree's RefreshTreeView (sent on a node's disconnect/reconnect) sets the connected state.
    [Collection("EtherCAT")]
    public class MainWindowMessageTests
    {
        [Fact]
        public void RefreshTreeViewMessageReachesTheMainWindow()
        {
            ServiceLocator.RegisterSingleton<IMessageBroker, MessageBroker>();
            var window = new MainWindowViewModel();

            ServiceLocator.Resolve<IMessageBroker>().NotifyColleagues(MessageEnum.RefreshTreeView.ToString(), true);

            Assert.True(window.DeviceConnected);
        }
    }
}
