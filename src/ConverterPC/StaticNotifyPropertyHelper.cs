/*
 * Holds app-wide static state: the current page element and the current device status. When either
 * changes, it raises the static StaticPropertyChanged event with a null sender, so bindings to
 * static properties refresh. Assigning CurrentDeviceStatus also invokes the CurrentStatusChanged
 * delegate.
 */
using ConverterPC.device;
using System;
using System.ComponentModel;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ConverterPC
{
    internal class StaticNotifyPropertyHelper
    {
        public static event PropertyChangedEventHandler StaticPropertyChanged;

        static void SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Only assigns and notifies when the value differs under the type's default equality,
            // so setting the same value raises nothing.
            if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(storage, value))
            {
                storage = value;
                OnPropertyChanged(propertyName);
            }
        }

        static void OnPropertyChanged(string propertyName)
        {
            StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }

        static FrameworkElement currentPage;
        public static FrameworkElement CurrentPage
        {
            get { return currentPage; }
            set
            {
                // Compares by reference; SetProperty then checks again with the default comparer
                // before notifying.
                if (!ReferenceEquals(currentPage, value))
                {
                    SetProperty(ref currentPage, value);
                }
            }
        }

		public static Action<DeviceStatus> CurrentStatusChanged;
		
		static DeviceStatus currentDeviceStatus;
		public static DeviceStatus CurrentDeviceStatus
        {
            get { return currentDeviceStatus; }
            set
            {
                if (currentDeviceStatus != value)
                {
                    SetProperty(ref currentDeviceStatus, value);
                }
				// Sits outside the inequality check, so listeners run on every assignment,
				// including a repeat of the current status.
				CurrentStatusChanged?.Invoke(value);
			}
        }
    }
}
