/*
 * Captures the first error, exception or assertion that Unity logs or that setError reports,
 * unless it matches the ignore list, and draws it over the game with Quit and mail buttons. init
 * hooks the log callback; after that, update and render are called every frame, render from an
 * OnGUI context. All state is static, and a short toast can be shown while no error is recorded.
 * The report adds build, system, game-state and environment details from getInfo.
 */
using System;
using System.IO;
using UnityEngine;

namespace MeldeMex
{
    public static class ErrorManager
    {
        /// <summary>
        /// Optional hook whose returned text getInfo appends to the report; when it is null there
        /// is no game-state section.
        /// </summary>
        private static StringCallback mStateInfoCallback;
        private static string mErrorString;
        private static string mStacktrace;
        private static string mToastMessage;
        private static string mVersionNumber = "Unknown";
        /// <summary>
        /// Caps only the text drawn on screen; the mailed report keeps its full length.
        /// </summary>
        private const int MaxErrorLength = 16000;

        /// <summary>
        /// Any logged message containing one of these substrings, compared case-sensitively, is
        /// never recorded as an error.
        /// </summary>
        private static string[] IgnoreErrors = new string[] { "Shader error", "<RI.Hid>", "FMOD failed", "LOD: code supposed to be unreachable",
            "Assertion failed on expression: 'dt >= 0'", "Request error (error)"};

        private static float mToastMessageTimer = 0.0f;


        public static void init(string versionNumber)
        {
            mVersionNumber = versionNumber;
            // From here on, every Unity log entry reaches logCallback until an error is recorded.
            Application.logMessageReceived += logCallback;
            Directory.CreateDirectory(Util.getFilesFolder());
            Debug.Log(getSystemInfo());
        }

        public static void visualWarning(string message, float time = 120)
        {
            throw new Exception(message);
        }

        public static void update(float timeStep)
        {
            // The toast stays while the timer is positive. The first update after the timer
            // reaches zero or below clears it; for example, 10 seconds at a 0.02 step lasts 500
            // updates.
            if (mToastMessageTimer > 0.0f)
            {
                mToastMessageTimer -= timeStep;
            }
            else
            {
                mToastMessage = null;
            }
        }

        public static void render()
        {
            // There are three exclusive modes. An error with a stack trace gets the full report
            // with Quit and mail buttons. An error without one, as from setError(string), gets
            // only the centered message with Quit. Otherwise any pending toast is drawn.
            if (mErrorString != null && mStacktrace != null)
            {
                GUIStyle style = getStyle();
                style.wordWrap = true;
                style.clipping = TextClipping.Clip;
                // GUI.backgroundColor tints the white background texture from getStyle, giving a
                // half-transparent black panel.
                GUI.backgroundColor = new Color32(0, 0, 0, 128);
                string error = "ERROR: " + mErrorString + "\n\nINFO:\n" + getInfo() + "\n\nSTACK TRACE:\n" + mStacktrace;
                string shortened = error.Length <= MaxErrorLength ? error : error.Substring(0, MaxErrorLength);
                GUI.TextArea(new Rect(Screen.width * 0.1f, Screen.height * 0.05f, Screen.width * 0.8f, Screen.height * 0.8f), shortened, style);

                string bottomNote = "Please mail us this crash to bugs@crashreports.example by pressing the button below (don't do this if you've been using trainers of cheats!)";
                GUI.TextArea(new Rect(Screen.width * 0.1f, Screen.height * 0.875f, Screen.width * 0.8f, Screen.height * 0.025f), bottomNote, style);

                if (GUI.Button(new Rect(Screen.width * 0.5f - 100, Screen.height * 0.925f, 150, 30), "Quit"))
                {
                    Util.quitApplication();
                }
                if (GUI.Button(new Rect(Screen.width * 0.5f + 100, Screen.height * 0.925f, 150, 30), "Mail us the crash"))
                {
                    // Sends the untruncated report, not the shortened text shown on screen.
                    sendEmail(error);
                }
            }
            else if (mErrorString != null)
            {
                GUIStyle style = getStyle();
                style.wordWrap = true;
                style.clipping = TextClipping.Clip;
                style.alignment = TextAnchor.MiddleCenter;
                GUI.backgroundColor = new Color32(0, 0, 0, 128);
                string error = "ERROR: " + mErrorString;
                GUI.TextArea(new Rect(Screen.width * 0.1f, Screen.height * 0.05f, Screen.width * 0.8f, Screen.height * 0.8f), error, style);

                if (GUI.Button(new Rect(Screen.width * 0.5f - 100, Screen.height * 0.925f, 150, 30), "Quit"))
                {
                    Util.quitApplication();
                }
            }
            else if (mToastMessage != null)
            {
                GUIStyle style = getStyle();
                style.alignment = TextAnchor.MiddleCenter;
                Color previous = GUI.backgroundColor;
                GUI.backgroundColor = new Color32(0, 0, 0, 128);
                Vector3 size = style.CalcSize(new GUIContent(mToastMessage));
                GUI.Label(new Rect(Screen.width * 0.5f - size.x * 0.5f, Screen.height * 0.85f, size.x, size.y), mToastMessage, style);
                GUI.backgroundColor = previous;
            }
        }

        /// <summary>
        /// A new style is built on each call, so the wordWrap and alignment changes made in render
        /// don't carry over between branches or frames.
        /// </summary>
        private static GUIStyle getStyle()
        {
            return new GUIStyle()
            {
                fontSize = 13,
                fontStyle = FontStyle.Bold,
                normal =
                {
                    background = Texture2D.whiteTexture,
                    textColor = Constants.ColorWhite
                }
            };
        }

        private static void sendEmail(string error)
        {
            string email = "bugs@crashreports.example";
            string subject = Application.productName + " crash v" + mVersionNumber + " (" + getErrorSubtitle(error) +")";
            subject = escapeUrl(subject);
            string body = escapeUrl(error);
            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }

        private static string getErrorSubtitle(string error)
        {
            // Only the first line is kept. The known prefixes are removed longest first, so that
            // 'ERROR: ' alone doesn't leave 'Exception: ' behind. Example: 'ERROR: Exception:
            // Index was outside the bounds of the array.' becomes the 42-character 'Index was
            // outside the bounds of the array.', which is cut to 40 characters plus '...'.
            if (error.Contains("\n"))
            {
                error = error.Substring(0, error.IndexOf("\n"));
            }
            error = error.Replace("\n", " ");
            error = error.Replace("ERROR: Exception: ", string.Empty);
            error = error.Replace("ERROR: GameException: ", string.Empty);
            error = error.Replace("ERROR: ", string.Empty);
            if (error.Length > 40)
            {
                error = error.Substring(0, 40) + "...";
            }
            return error;
        }

        private static string escapeUrl(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }

        public static string getInfo()
        {
            string info = string.Empty;
            info += Application.productName + " v" + mVersionNumber + " " + GameApi.Instance.getName() + " (" + Util.getBuildDateString() + ")" + Environment.NewLine;
            info += getSystemInfo();
            if (mStateInfoCallback != null)
            {
                // getInfo is rebuilt every time render draws the full report, so this hook runs on
                // each GUI pass while such an error is shown.
                info += mStateInfoCallback() + Environment.NewLine;
            }
            info += getExtraInfo();
            return info;
        }

        public static string getSystemInfo()
        {
            string info = string.Empty;

            // System info
            info += "OS: " + SystemInfo.operatingSystem + Environment.NewLine;
            info += "CPU: " + SystemInfo.processorType + ", Cores: " + SystemInfo.processorCount + ", RAM: " + SystemInfo.systemMemorySize + "MB" + Environment.NewLine;
            info += "GPU: " + SystemInfo.graphicsDeviceName + ", VRAM: " + SystemInfo.graphicsMemorySize + "MB, ShaderLevel: " + SystemInfo.graphicsShaderLevel + Environment.NewLine;

            return info;
        }

        public static string getExtraInfo()
        {
            string info = string.Empty;

            // Cheats detection
            string cheats = string.Empty;
            // When Util.anyInstalled returns true, the text it left in the ref string is reported;
            // otherwise nothing is added.
            if (Util.anyInstalled(new string[] { "Cheat Engine", "ArtMoney", "scanmem", "GameGuardian" }, ref cheats))
            {
                info += "Cheats detected: " + cheats + Environment.NewLine;
            }

            // Antivirus detection
            string antivirus = string.Empty;
            if (Util.anyInstalled(new string[] { "Bitdefender", "Avast", "ESET", "Symantec", "AVG", "Avira", "Kaspersky", "McAfee", "Panda", "Trend Micro" }, ref antivirus))
            {
                info += "Antivirus detected: " + antivirus + Environment.NewLine;
            }

            // genuine is only consulted where Unity can perform the check; Unity reports false
            // when the build was changed after it was made.
            if (Application.genuineCheckAvailable && !Application.genuine)
            {
                info += "Application was altered" + Environment.NewLine;
            }

            return info;
        }

        public static bool hasErrorOcurred()
        {
            return mErrorString != null;
        }

        private static void logCallback(string logString, string stackTrace, UnityEngine.LogType type)
        {
            // Warnings and plain logs pass through; only Error, Exception and Assert entries can
            // become the recorded error.
            if (type == UnityEngine.LogType.Error || type == UnityEngine.LogType.Exception || type == UnityEngine.LogType.Assert)
            {
                if (!shouldBeIgnored(logString))
                {
                    // Only the first error is kept, and the hook then unsubscribes itself so later
                    // log entries stop arriving. setError calls this method directly, so it still
                    // works after the hook is removed, but it cannot replace an earlier error.
                    if (mErrorString == null)
                    {
                        mErrorString = logString;
                        mStacktrace = stackTrace;
                    }
                    Application.logMessageReceived -= logCallback;
                }
            }
        }

        public static void setError(Exception e)
        {
            // An exception that was never thrown has a null StackTrace, so it is shown in the
            // short mode without a stack trace.
            logCallback(e.Message, e.StackTrace, UnityEngine.LogType.Exception);
        }

        public static void setError(string message)
        {
            logCallback(message, null, UnityEngine.LogType.Exception);
        }

        private static string getShortTimeString()
        {
            return DateTime.Now.ToString("HH:mm:ss");
        }

        private static string getLongTimeString()
        {
            return DateTime.Now.ToString("d MMM yyyy HH:mm:ss");
        }

        private static bool shouldBeIgnored(string errorString)
        {
            for (int i = 0; i < IgnoreErrors.Length; i++)
            {
                if (errorString.Contains(IgnoreErrors[i]))
                {
                    return true;
                }
            }
            return false;
        }

        private static void setToastMessage(string message)
        {
            mToastMessage = message;
            mToastMessageTimer = 10.0f;
        }

        public static void setStateInfoCallback(StringCallback stateInfoCallback)
        {
            mStateInfoCallback = stateInfoCallback;
        }
    }
}
