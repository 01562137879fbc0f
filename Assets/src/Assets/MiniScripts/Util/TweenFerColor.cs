using UnityEngine;

namespace Assets.MiniScripts.Util
{
    /// <summary>
    /// Tweens the color property for any Component that is not a SpriteRenderer.
    /// This component needs to be attached to the GameObject that will be tweened.
    /// </summary>
	[RequireComponent(typeof(Renderer))]
    class TweenFerColor : TweenColorBase<Renderer>
    {
        /// <summary>
        /// Used to change the current color of the renderer component
        /// </summary>
        /// <param name="color"></param>
        protected override Color setColor(Color color = new Color())
        {
            int materialIndex = 0;
            // Each read of materials returns instance copies, so this tints per-renderer copies
            // rather than the shared materials.
            foreach (var mat in component.materials)
            {
                component.materials[materialIndex++].color = color;
            }
            // Returns the stored original color, not the color just applied.
            return originalColor;
        }

        /// <summary>
        /// Set the current color of the renderer component as the original color
        /// </summary>
        /// <returns></returns>
        protected override Color setOriginalColor()
        {
            return useStartColor ? startColor : getComponentColor();
        }

        /// <summary>
        /// Get the current color of the renderer component
        /// </summary>
        /// <returns></returns>
        protected override Color getComponentColor()
        {
            // Only the first material that has a _Color property counts; white is returned when
            // none does.
            foreach (var mat in component.materials)
                if (mat.HasProperty("_Color")){ return mat.color; }
                    
            return Color.white;
        }        
    }
}
