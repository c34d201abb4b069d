using System;

using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.Service
{
    public interface IMessageBroker
    {
        void UnRegisterAxis(DriveAxis axis);

        // Register method to register messages in order to get the related type
        void Register(string message, Delegate callback, DriveAxis axis);

        void NotifyColleagues(string message);

        void NotifyColleagues(string message, Object parameter);
    }
}
