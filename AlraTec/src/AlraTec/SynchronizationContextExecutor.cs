/*
 * Adapts a SynchronizationContext to the Java Executor interface, so each Runnable is posted to
 * that context and runs asynchronously there.
 */
using System.Threading;
using com.quadazo.apptoolkit.shared.http.client;
using java.util.concurrent;

namespace AlraTec {
	internal sealed class SynchronizationContextExecutor: Executor {
		SynchronizationContext context;

		public SynchronizationContextExecutor(SynchronizationContext context) {
			this.context = context;
		}

		public void execute(java.lang.Runnable runnable) {
			context.Post(state => {
				runnable.run();
			}, null);
		}
	}
}
