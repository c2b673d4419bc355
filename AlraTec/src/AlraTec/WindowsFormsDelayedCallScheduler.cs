using System;
using System.Windows.Forms;
using com.quadazo.apptoolkit.shared.mainloop;
using com.quadazo.apptoolkit.shared.util;

namespace AlraTec {
	/// <summary>
	/// Runs the toolkit's delayed calls on the UI thread through a WinForms timer, so even a zero
	/// delay runs only after the caller has returned.
	/// </summary>
	internal sealed class WindowsFormsDelayedCallScheduler : DelayedCallScheduler {
		public Cancelable callAfterDelay(int delayMs, java.lang.Runnable runnable) {
			return new DelayedCall(delayMs, runnable);
		}

		sealed class DelayedCall : Cancelable {
			Timer timer = new Timer();

			public DelayedCall(int delayMs, java.lang.Runnable runnable) {
				timer.Interval = Math.Max(delayMs, 1);
				timer.Tick += (sender, e) => {
					cancel();
					runnable.run();
				};
				timer.Start();
			}

			public void cancel() {
				timer.Dispose();
			}
		}
	}
}
