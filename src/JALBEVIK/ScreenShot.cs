/*
 * Renders a camera into the RawImage's render texture and copies a centred width × height region
 * into a new Texture2D. That texture is written as PNG to screenshot.png in the persistent data
 * folder, overwriting any earlier file, and the component's object is destroyed half a second
 * later. Capture runs once, from Start.
 */
using System.IO;
using JALBEVIK;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace JALBEVIK
{
    public class ScreenShot : MonoBehaviour
    {
        public RawImage rawImage;
        public Camera _cam;
        public int width = 576;
        public int height = 576;

        void Start()
        {
            Capture();
        }

        public void SaveTextureAsPNG(Texture2D _texture, string _fullPath)
        {
            byte[] _bytes = _texture.EncodeToPNG();
            File.WriteAllBytes(_fullPath, _bytes);
            // The size is logged in whole kilobytes, because the integer division drops the
            // remainder.
            Debug.Log(_bytes.Length / 1024 + "Kb was saved as: " + _fullPath);
            Destroy(gameObject, 0.5f);
        }

        public void Capture()
        {
            _cam.Render();
            // The RawImage must show a RenderTexture; any other texture type makes rt null.
            RenderTexture rt = rawImage.texture as RenderTexture;
            Texture2D image = Texture2DGetRenderTexture(rt);
            string gameName = "screenshot";
            string fullPath = Path.Combine(Application.persistentDataPath,
                $"{gameName}" + ".png");
            SaveTextureAsPNG(image, fullPath);
            Destroy(image);
        }

        private Texture2D Texture2DGetRenderTexture(RenderTexture rt)
        {
            // ReadPixels reads from the active render texture, so rt must be made active first.
            RenderTexture.active = rt;

            Texture2D image = new Texture2D(width, height);
            // Offsets centre the region: for a 1080 × 1920 texture and 576 × 576 output, the read
            // starts at (252, 672).
            image.ReadPixels(
                new Rect((rt.width - width) * 1f / 2f, (rt.height - height) * 1f / 2f, width, height),
                0, 0);

            image.Apply();
            return image;
        }

        public static void CaptureGame(int width, int height)
        {
        }

        public static void CaptureFullScreen()
        {
            ScreenShot.CaptureGame(576, 1024);
        }
    }
}
