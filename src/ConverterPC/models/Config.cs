/*
 * Serializable settings record for one controller profile: controller type, shock, turbo, remap
 * and macro lists, macro trigger key, analog scaling, trigger lock, dead zones and touchpad
 * options. Defaults are 4 for ShockValue, 1 for both analog values and 100 for both trigger locks.
 * Dispose only drops the references to the three lists.
 */
using ConverterPC.viewmodels;
using System;
using System.Collections.Generic;

namespace ConverterPC.models
{
    [Serializable]
    public class Configs: IDisposable
    {
        public int ControllerType { get; set; }

        public double ShockValue { get; set; } = 4;
        public List<TurboItem> Turbo { get; set; }
        public List<RemapItem> Remap { get; set; }
        public List<MacroItem> Macro { get; set; }

        public uint MacroTriggerKey { get; set; }

        public bool GamepadShock { get; set; }
        public bool AnalogZoom { get; set; }
        public double AnalogLeft { get; set; } = 1;
        public double AnalogRight { get; set; } = 1;

		//是否打開扳機鎖死功能，用以解決switch 鎖死
		public int LTLock { get; set; } = 100;
		public int RTLock { get; set; } = 100;

		public bool DeadZone { get; set; }

        public double DeadLeft { get; set; }
        public double DeadRight { get; set; }

        public bool TouchPad { get; set; }

        public int TouchPadMode { get; set; }

		#region IDisposable Support
		private bool _disposedValue = false;

		/// <summary>
		/// Holds no unmanaged resources; _disposedValue makes every call after the first do
		/// nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposedValue)
			{
				if (disposing)
				{
					Turbo = null;
					Remap = null;
					Macro = null;
				}

				_disposedValue = true;
			}
		}

		// 添加此代码以正确实现可处置模式。
		public void Dispose()
		{
			// 请勿更改此代码。将清理代码放入以上 Dispose(bool disposing) 中。
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
