using System;
using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.Service.FrameworkDialogs.FolderBrowse;
using Valrolor.DriveManager.Service.FrameworkDialogs.OpenFile;
using Xunit;

namespace Tests
{
    public class DriveManagerStartTests
    {
        [Fact]
        public void DialogModelsRegisteredAsAppDoesComeNewOnEachResolve()
        {
            // App.OnStartup registers the framework dialog models with Register (one per use).
            ServiceLocator.Register<IOpenFileDialog, OpenFileDialogViewModel>();
            ServiceLocator.Register<IFolderBrowserDialog, FolderBrowserDialogViewModel>();

            IOpenFileDialog first = ServiceLocator.Resolve<IOpenFileDialog>();
            first.FileName = "drive.zip";
            IOpenFileDialog second = ServiceLocator.Resolve<IOpenFileDialog>();

            Assert.IsType<OpenFileDialogViewModel>(first);
            Assert.NotSame(first, second);
            Assert.Null(second.FileName);
            Assert.IsType<FolderBrowserDialogViewModel>(ServiceLocator.Resolve<IFolderBrowserDialog>());
        }

        private interface IUnregistered { }

        [Fact]
        public void ResolvingAServiceNobodyRegisteredFails()
        {
            Assert.Throws<InvalidOperationException>(() => ServiceLocator.Resolve<IUnregistered>());
        }
    }
}
