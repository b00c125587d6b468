/*
 * Holds sizing and placement data for one preview render texture, and fits that texture inside a
 * window while keeping the grid's aspect ratio.
 */
using UnityEngine;

namespace Solnelix.LevelGenerationTool
{
    public class RenderTextureData
    {
        public RenderTexture renderTexture;
        public Vector2 textureCentre = Vector2.zero;
        public Vector2 oldDim = Vector2.one;
        public float marginX, marginY;
        public Vector3 view = Vector3.zero;
        public float yPosition;
        public bool topDown;

        public RenderTextureData(Vector3 _view, float _marginX, float _marginY)
        {
            view = _view;
            marginX = _marginX;
            marginY = _marginY;
        }

        /// <summary>
        /// Fits the largest size with the grid's x:y ratio inside the window less its margins.
        /// Example: a 500x300 window, margins of 10 and a 2x4 grid give width 480 and height 960.
        /// That exceeds 280, so height becomes 280 and width 140.
        /// </summary>
        public static Vector2 CalculateTextureSize(RenderTextureData _texData, float _xDimension, float _yDimension, Rect _window)
        {
            Vector2 newGridSize = Vector2.zero;

            // fix the width
            newGridSize.x = _window.width - _texData.marginX * 2;
            // use the aspect ratio and the new width to calculate the height that now fits
            newGridSize.y = newGridSize.x * _yDimension / _xDimension;

            // if that proportional height is too tall
            if (newGridSize.y > _window.height - _texData.marginY * 2)
            {
                // fix the height
                newGridSize.y = _window.height - _texData.marginY * 2;
                // use the aspect ratio and the new height to calculate the width that now fits
                newGridSize.x = newGridSize.y * _xDimension / _yDimension;
            }
            return newGridSize;
        }

        /// <summary>
        /// renderTexture must be assigned first. The centre is offset by the margins, _xOffset and
        /// yPosition, and is reduced by _scrollPosition.
        /// </summary>
        public void CalculateTextureCentre(float _scrollPosition, float _xOffset)
        {
            textureCentre = new Vector2(marginX + _xOffset + renderTexture.width * 0.5f, marginY + yPosition - _scrollPosition + renderTexture.height * 0.5f);
        }
    }
}
