/*
 * Declares a callback type that receives one boolean, named hasPreset here.
 */
namespace AlraTec
{
	internal delegate void PresetCheckResultHandler(bool hasPreset);
}
