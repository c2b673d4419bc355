/*
 * Declares a callback type that receives the index of a choice.
 */
namespace AlraTec
{
	internal delegate void SimpleChoiceHandler(int choiceIndex);
}
