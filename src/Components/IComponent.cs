using System;

namespace Components
{
    /// <summary>
    /// A part of the program that is started and stopped, and tells when its state changes.
    /// </summary>
    internal interface IComponent
    {
        void Start();

        void Stop();

        bool GetIsActive();

        void AddStateChanged(EventHandler handler);

        void RemoveStateChanged(EventHandler handler);
    }
}
