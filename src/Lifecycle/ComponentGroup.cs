/*
 * Groups components resolved from the service locator so they can be started and stopped together,
 * and reports when the whole group has gone idle. Configure resolves a component, subscribes to
 * its state changes, adds it to the list and returns the group so calls can be chained. Start and
 * Stop walk the list in the order components were added and set the group flag only after every
 * call returns. Each component change is checked against the whole list, and the group event fires
 * only while no component reports being active.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lifecycle
{
    class ComponentGroup : Observation.IObservableTarget
    {
        List<Components.IComponent> components = new List<Components.IComponent>();
        private bool isActive;
        private EventHandler stateChanged;

        public bool GetIsActive()
        {
            return isActive;
        }

        private void SetIsActive(bool value)
        {
            isActive = value;
        }

        public void AddStateChanged(EventHandler handler)
        {
            stateChanged += handler;
        }

        public void RemoveStateChanged(EventHandler handler)
        {
            stateChanged -= handler;
        }

        public Observation.IObservableTarget Configure<TComponent>() where TComponent : Components.IComponent
        {
            var component = CommonServiceLocator.ServiceLocator.Current.GetInstance<TComponent>();
            component.AddStateChanged(OnComponentStateChanged);
            components.Add(component);
            return this;
        }

        public void Start()
        {
            foreach (var component in components)
            {
                component.Start();
            }
            // If any component's Start throws, this line is never reached and the group flag keeps
            // its old value.
            SetIsActive(true);
        }

        public void Stop()
        {
            foreach (var component in components)
            {
                component.Stop();
            }
            SetIsActive(false);
        }

        void RaiseStateChanged()
        {
            // Copying the delegate to a local first keeps a handler removed on another thread from
            // making the null check and the call disagree.
            var handler = stateChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        void OnComponentStateChanged(object sender, EventArgs e)
        {
            // This runs on every component change, so several changes while all components are
            // inactive raise the group event several times.
            if (!components.Any(x => x.GetIsActive())) RaiseStateChanged();
        }
    }
}
