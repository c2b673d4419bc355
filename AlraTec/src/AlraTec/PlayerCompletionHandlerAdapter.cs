/*
 * Wraps a PlayerCompletionHandler delegate as a HighLevelPlayer.OnCompletionListener, so
 * onCompletion passes the finished player on to that delegate.
 */
namespace AlraTec
{
    sealed class PlayerCompletionHandlerAdapter : com.quadazo.apptoolkit.shared.content.HighLevelPlayer.OnCompletionListener
    {
        private readonly PlayerCompletionHandler handler;

        public PlayerCompletionHandlerAdapter(PlayerCompletionHandler handler)
        {
            this.handler = handler;
        }

        public void onCompletion(com.quadazo.apptoolkit.shared.content.HighLevelPlayer player)
        {
            handler(player);
        }
    }
}
