/*
 * A button for the player window that first offers each command key to the containing PlayerForm.
 * It ignores a Space key-up unless it has seen its own Space key-down first.
 */
using System.Windows.Forms;

namespace AlraTec
{
    sealed class PlayerButton : Button
    {
        bool spaceDown;

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            var parent = Parent;
            // Walks up the parents to the nearest Form; the cast below throws if that form is not
            // a PlayerForm.
            while (!(parent is Form))
            {
                parent = parent.Parent;
            }

            var playerForm = (PlayerForm)parent;
            if(playerForm.ProcessKey(keyData))
            {
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The |= keeps the flag set during key repeat; only the matching key-up clears it.
            spaceDown |= e.KeyData == Keys.Space;
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Mono clicks on any bare Space key-up; only one after this button's own Space key-down is a click.
            if(e.KeyData == Keys.Space)
            {
                if(!spaceDown)
                {
                    return;
                }
                spaceDown = false;
            }
            base.OnKeyUp(e);
        }
    }
}
