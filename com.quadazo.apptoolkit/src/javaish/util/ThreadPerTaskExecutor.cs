/*
 * Starts a fresh thread for every task, with no pooling or queueing.
 */
namespace com.quadazo.apptoolkit.javaish.util
{
    public sealed class ThreadPerTaskExecutor : java.lang.Object, java.util.concurrent.Executor
    {
        public void execute(java.lang.Runnable r)
        {
            new java.lang.Thread(r).start();
        }
    }
}
