/*
 * Declares a startable, stoppable target that reports whether it is active and lets handlers
 * subscribe to state changes.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace Observation
{
	internal interface IObservableTarget
	{
		[System.Runtime.CompilerServices.SpecialName]
		void AddStateChanged(EventHandler handler);

		[System.Runtime.CompilerServices.SpecialName]
		void RemoveStateChanged(EventHandler handler);

		[System.Runtime.CompilerServices.SpecialName]
		bool GetIsActive();

		void Start();

		void Stop();

		/// <summary>
		/// The return type is IObservableTarget, so Configure calls can be chained for several
		/// component types.
		/// </summary>
		IObservableTarget Configure<TComponent>() where TComponent : Components.IComponent;
	}
}
