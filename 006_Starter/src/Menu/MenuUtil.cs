/*
 * Builds the menu widgets and nested containers used to assemble menu screens. The constructor
 * captures shared colors and selection/unselection rates and measures the menu font once, so every
 * component made here highlights the same way and height-normalized wrappers scale to that font.
 * The wrappers compose: a component goes into a percentage-size container, then a flow container,
 * then is layered over an animated frame with a foreground/background layout. Each wrapper returns
 * its outermost container. organizeVerticalMovement wires UP/DOWN focus moves between components
 * in the order given.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Texture;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.FileSystem;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu.Control;

namespace Starter.Menu
{
    public class MenuUtil
    {
        private Game1 game;
        private GraphicsDevice device;
        private Color selectedColor;
        private Color unselectedColor;
        private float selectionRate;
        private float unselectionRate;
        private float fontRelativeHeight;

        public MenuUtil(Game1 game, GraphicsDevice device,
            Color selectedColor, Color unselectedColor,
            float selectionRate, float unselectionRate)
        {
            this.game = game;
            this.device = device;
            this.selectedColor = selectedColor;
            this.unselectedColor = unselectedColor;
            this.selectionRate = selectionRate;
            this.unselectionRate = unselectionRate;

            // This is the height of a capital A as a fraction of the viewport height; for example,
            // 36 pixels on a 720-pixel viewport gives 0.05. It is measured only once, here.
            fontRelativeHeight = game.menuFont.MeasureString("A").Y / (device.Viewport.Height);
        }

        /// <summary>
        /// Passes colors before rates, while the multi-text and number constructors below take
        /// rates before colors, so keep each argument order as it is.
        /// </summary>
        public BCComponent createTextComponent(string messageKey)
        {
            BCComponent textComponent =
                new BCTextureTextComponent(device, game.menuFont, game.resourceManager,
                selectedColor, unselectedColor, messageKey, selectionRate, unselectionRate);

            return textComponent;
        }

        public BCComponent createMultiTextComponent()
        {
            BCComponent textComponent =
                new BCTextureMultiTextComponent(device, game.menuFont, game.resourceManager,
                selectionRate, unselectionRate,
                selectedColor, unselectedColor, 1);

            return textComponent;
        }

        /// <summary>
        /// Every number component shares the menu font, colors and rates; maxColumns is the only
        /// setting that varies per call.
        /// </summary>
        public BCComponent createNumberComponent(int maxColumns)
        {
            BCComponent number =
                new BCTextureNumberComponent(device, game.menuFont,
                    maxColumns, selectionRate, unselectionRate,
                    selectedColor, unselectedColor);

            return number;
        }

        // in order to present all menu options at once, some of them don't have enough area to present a BCTextureAnimatedComponent
        // so they have to be placed over another component that has the necessary area
        public BCComponent addPercentageForeground(BCComponent component, float percentage)
        {
            // A new animated background is created on every call, so wrapped components never
            // share one animation instance.
            BCComponent animatedComponent =
                new BCTextureAnimatedComponent(selectionRate, unselectionRate,
                    selectedColor, unselectedColor, "Content/gameAssets/Menu/FrameAnimation", 30);

            // Only the wrapped component is shrunk to the given percentage; the animation is added
            // outside this container, so the animation is not shrunk.
            BCContainer componentArea
                = new BCContainer(new BCPercentageDisplayLayoutManager(percentage));
            componentArea.addComponent(component);

            BCContainer foregroundContent
                = new BCContainer(new BCForegrounfAndBackgroundLayoutManager());
            // The animation goes in the BACKGROUND slot and the shrunken component in the
            // FOREGROUND slot, so the content sits in front of the animation.
            foregroundContent.addComponent(animatedComponent, BCForegroundAndBackgroundType.BACKGROUND);
            foregroundContent.addComponent(componentArea, BCForegroundAndBackgroundType.FOREGROUND);

            return foregroundContent;
        }

        /// <summary>
        /// Uses the same layering as addPercentageForeground but without shrinking the component.
        /// </summary>
        public BCComponent addStaticForeground(BCComponent component)
        {
            BCComponent animatedComponent =
                new BCTextureAnimatedComponent(selectionRate, unselectionRate,
                    selectedColor, unselectedColor, "Content/gameAssets/Menu/FrameAnimation", 30);

            BCContainer foregroundContent
                = new BCContainer(new BCForegrounfAndBackgroundLayoutManager());
            foregroundContent.addComponent(animatedComponent, BCForegroundAndBackgroundType.BACKGROUND);
            foregroundContent.addComponent(component, BCForegroundAndBackgroundType.FOREGROUND);

            return foregroundContent;
        }

        /// <summary>
        /// Shrinks the component to 75% in a percentage container, then places that container in a
        /// flow layout with the given alignment; NoStorageDevice passes
        /// BCFlowLayoutManager.CENTERED here.
        /// </summary>
        public BCComponent addToFlowContainer(BCComponent component, int alignment)
        {
            BCContainer areaContainer
                = new BCContainer(new BCPercentageDisplayLayoutManager(0.75f));
            areaContainer.addComponent(component);

            BCContainer flowContainer = new BCContainer(new BCFlowLayoutManager(alignment));
            flowContainer.addComponent(areaContainer);

            return flowContainer;
        }

        /// <summary>
        /// Combines addToFlowContainer with a new animated background: the 75% area goes into a
        /// flow layout, which goes into the foreground. alignment defaults to 0.
        /// </summary>
        public BCComponent addFlowForeground(BCComponent component, int alignment = 0)
        {
            BCComponent animatedComponent =
                new BCTextureAnimatedComponent(selectionRate, unselectionRate,
                    selectedColor, unselectedColor, "Content/gameAssets/Menu/FrameAnimation", 30);

            BCContainer areaContainer
                = new BCContainer(new BCPercentageDisplayLayoutManager(0.75f));
            areaContainer.addComponent(component);

            BCContainer flowContent
                = new BCContainer(new BCFlowLayoutManager(alignment));
            flowContent.addComponent(areaContainer);

            BCContainer foregroundContent
                = new BCContainer(new BCForegrounfAndBackgroundLayoutManager());
            foregroundContent.addComponent(animatedComponent, BCForegroundAndBackgroundType.BACKGROUND);
            foregroundContent.addComponent(flowContent, BCForegroundAndBackgroundType.FOREGROUND);

            return foregroundContent;
        }

        // uses the font height to give the correct height
        public BCComponent createFontHeightComponent(BCComponent component)
        {
            // each component should be 75% of the font height ( so that are normalized )
            // only text has the exact correct height, but this is the goal of this layout manager
            BCContainer normalizedHeightContainer
            = new BCContainer(new BCForceHeightLayoutManager(fontRelativeHeight * 0.75f));
            // Example: with fontRelativeHeight 0.05, the forced height is 0.0375 of the viewport,
            // which matches every other component wrapped this way.
            normalizedHeightContainer.addComponent(component);

            return normalizedHeightContainer;
        }

        /// <summary>
        /// Same as the one-argument overload but with a caller-chosen multiplier; passing 0.75
        /// gives the same result.
        /// </summary>
        public BCComponent createFontHeightComponent(BCComponent component, float multiplier)
        {
            // only text has the exact correct height, but this is the goal of this layout manager
            BCContainer normalizedHeightContainer
            = new BCContainer(new BCForceHeightLayoutManager(fontRelativeHeight * multiplier));
            normalizedHeightContainer.addComponent(component);

            return normalizedHeightContainer;
        }

        /// <summary>
        /// Each call asks BCFileSystem to load the texture, and the component uses the shared
        /// colors and rates.
        /// </summary>
        public BCComponent createStaticTextureComponent(string file)
        {
            return new BCTextureStaticComponent(
                BCFileSystem.instance.Load<Texture2D>(file), selectionRate, unselectionRate,
                selectedColor, unselectedColor);
        }

        /// <summary>
        /// Builds a number selector row from a border layout: left arrow on the LEFT, right arrow
        /// on the RIGHT and the number in the CENTER. Each arrow is first forced to 75% of font
        /// height so it matches the text size.
        /// </summary>
        public BCComponent createNumberComponent(BCComponent numberComponent)
        {
            BCContainer primaryContainer = new BCContainer(new BCBorderLayoutManager());

            BCComponent leftArrow = createStaticTextureComponent("Content/gameAssets/Menu/leftArrow_32");
            // The left arrow uses flow alignment 0 and the right arrow uses
            // BCFlowLayoutManager.RIGHT, which places the two arrows against opposite edges.
            BCContainer leftArrowContainer = new BCContainer(new BCFlowLayoutManager(0));
            leftArrowContainer.addComponent(createFontHeightComponent(leftArrow));
            primaryContainer.addComponent(leftArrowContainer, BCBorderLayoutPosition.LEFT);
            
            BCComponent rightArrow = createStaticTextureComponent("Content/gameAssets/Menu/rightArrow_32");
            BCContainer rightArrowContainer = new BCContainer(new BCFlowLayoutManager(BCFlowLayoutManager.RIGHT));
            rightArrowContainer.addComponent(createFontHeightComponent(rightArrow));
            primaryContainer.addComponent(rightArrowContainer, BCBorderLayoutPosition.RIGHT);

            BCContainer numberContainer = new BCContainer(new BCFlowLayoutManager());
            numberContainer.addComponent(numberComponent);
            primaryContainer.addComponent(numberContainer, BCBorderLayoutPosition.CENTER);

            return primaryContainer;
        }

        public BCComponent createMultiTextureComponent()
        {
            return new BCTextureMultiComponent(selectionRate, unselectionRate, selectedColor, unselectedColor);
        }

        /// <summary>
        /// Uses two textures keyed YES and NO and starts on YES. YesNoListener switches between
        /// these exact key strings, so they must match on both sides.
        /// </summary>
        public BCComponent createYesNoComponent()
        {
            BCTextureMultiComponent comp = new BCTextureMultiComponent(selectionRate, unselectionRate, selectedColor, unselectedColor);

            comp.addTexture("YES", "Content/gameAssets/Menu/ok");
            comp.addTexture("NO", "Content/gameAssets/Menu/no");

            comp.setCurrentTexture("YES");

            return comp;
        }

        public BCComponent addToPreserveAspectContainer(BCComponent component)
        {
            // Puts the component inside a BCForceAspectLayoutManager container so layout preserves
            // its aspect ratio.
            BCContainer preserveAspect = new BCContainer(new BCForceAspectLayoutManager());
            preserveAspect.addComponent(component);
            return preserveAspect;
        }

        /// <summary>
        /// Links each component to its neighbours: UP moves focus to the previous component and
        /// DOWN to the next. The first component gets no UP listener and the last no DOWN listener,
        /// so focus stops at the ends. Existing UP/DOWN listeners are removed first, so calling
        /// this again replaces old links instead of stacking them. Example: for (a, b, c), b gets
        /// UP to a and DOWN to c.
        /// </summary>
        public void organizeVerticalMovement(MenuState menuState, params BCComponent[] components)
        {
            for (int i = 0; i < components.Length; i++)
            {
                if (i - 1 >= 0) // when UP is pressed, i-1 has focus
                {
                    // remove previous listener
                    components[i].removeGamePadActivationListeners(BCGamePadGesture.UP);
                    components[i].addGamePadActivationListener(new GamepadTransitionListener(components[i], components[i - 1], menuState), BCGamePadGesture.UP);
                }
                if (i + 1 < components.Length) // when DOWN is pressed, i+1 has focus
                {
                    // remove previous listener
                    components[i].removeGamePadActivationListeners(BCGamePadGesture.DOWN);
                    components[i].addGamePadActivationListener(new GamepadTransitionListener(components[i], components[i + 1], menuState), BCGamePadGesture.DOWN);
                }
            }
        }
    }
}
