/*
 * Wraps a PresetCheckResultHandler delegate as a PresetManager.CheckCallback, so the result of a
 * preset check reaches that delegate unchanged.
 */
namespace AlraTec
{
    sealed class PresetCheckResultHandlerAdapter : com.quadazo.apptoolkit.shared.content.PresetManager.CheckCallback
    {
        private readonly PresetCheckResultHandler handler;

        public PresetCheckResultHandlerAdapter(PresetCheckResultHandler handler)
        {
            this.handler = handler;
        }

        public void onPresetCheckResult(bool hasPreset)
        {
            handler(hasPreset);
        }
    }
}
