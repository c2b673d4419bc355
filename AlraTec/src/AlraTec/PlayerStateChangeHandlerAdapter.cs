/*
 * Wraps a PlayerStateChangeHandler delegate as a HighLevelPlayer.OnStateChangeListener, so each
 * onStateChange call passes the player on to that delegate.
 */
namespace AlraTec
{
    sealed class PlayerStateChangeHandlerAdapter : com.quadazo.apptoolkit.shared.content.HighLevelPlayer.OnStateChangeListener
    {
        private readonly PlayerStateChangeHandler handler;

        public PlayerStateChangeHandlerAdapter(PlayerStateChangeHandler handler)
        {
            this.handler = handler;
        }

        public void onStateChange(com.quadazo.apptoolkit.shared.content.HighLevelPlayer player)
        {
            handler(player);
        }
    }
}
