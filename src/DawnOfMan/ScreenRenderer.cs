using UnityEngine;

namespace DawnOfMan {

    /// <summary>
    /// Draws full-screen art outside the GUI panels, such as the intro logo.
    /// </summary>
    public class ScreenRenderer {

        /// <summary>
        /// Centred at its own size, faded by alpha; the GUI colour is restored afterwards.
        /// </summary>
        public void renderLogo(Texture2D logo, float alpha) {
            Color color = GUI.color;
            GUI.color = new Color(1.0f, 1.0f, 1.0f, alpha);
            GUI.DrawTexture(new Rect((Screen.width - logo.width) * 0.5f, (Screen.height - logo.height) * 0.5f, logo.width, logo.height), logo);
            GUI.color = color;
        }
    }
}
