/*
 * Shared left/right handling for a volume number control, with subclasses sending the value to the
 * music or effects volume. Each activation moves the displayed value by one within 0 to 9. It
 * plays beep on a change, or aviso when the move is blocked or the gesture is anything else, then
 * calls onVolumeChange with the value now shown.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu.Control.Events;
using SyveVel.Util.Menu.Texture;

namespace Starter.Menu
{
    public abstract class VolumeListener : BCGamePadActivationListener
    {
        private BCTextureNumberComponent volume;
        private Game1 game;
        private MenuState menuState;

        public VolumeListener(BCTextureNumberComponent volume, Game1 game, MenuState menuState)
        {
            this.volume = volume;
            this.game = game;
            this.menuState = menuState;
        }

        /// <summary>
        /// Example: at 9, RIGHT is blocked, aviso plays and onVolumeChange still receives 9; at 4,
        /// LEFT sets 3.
        /// </summary>
        public void onActivation(BCGamePadEvent menuEvent)
        {
            int vol = volume.getValue();
            if (menuEvent.gamepadGesture == BCGamePadGesture.RIGHT && vol < 9)
            {
                volume.setValue(vol + 1);
                menuState.playSound((int)MenuState.SoundIndexes.beep);
            }
            else if (menuEvent.gamepadGesture == BCGamePadGesture.LEFT && vol > 0)
            {
                volume.setValue(vol - 1);
                menuState.playSound((int)MenuState.SoundIndexes.beep);
            }
            else
            {
                menuState.playSound((int)MenuState.SoundIndexes.aviso);
            }

            // The value is read back from the component instead of using vol, so the game always
            // receives the displayed value, even when nothing changed.
            onVolumeChange(game, volume.getValue());
        }

        /// <summary>
        /// Subclasses decide which game volume the 0–9 value controls.
        /// </summary>
        public abstract void onVolumeChange(Game1 game, int volume);
    }

    public class MusicVolumeListener : VolumeListener
    {
        public MusicVolumeListener(BCTextureNumberComponent volume, Game1 game, MenuState menuState)
            : base(volume, game, menuState)
        { }

        public override void onVolumeChange(Game1 game, int volume)
        {
            game.setMusicVolume(volume);
        }
    }

    public class EffectsVolumeListener : VolumeListener
    {
        public EffectsVolumeListener(BCTextureNumberComponent volume, Game1 game, MenuState menuState)
            : base(volume, game, menuState)
        { }

        public override void onVolumeChange(Game1 game, int volume)
        {
            game.setEffectsVolume(volume);
        }
    }
}
