/*
 * Turns UI RectTransforms into screen-space rectangles and packages them as serializable Button
 * and TextBox records, alongside result and list types for a command and screen-info API.
 * GetScreenSpaceRect is the shared step. It finds the parent Canvas and measures the element
 * either through the canvas camera or directly from its transform. It also reports the screen size
 * it measured against. ScreenInfo, GenericUIList and QUASUSDK have empty bodies that return null,
 * false, empty values or the shared null event.
 */
using UnityEngine;

namespace peltavik {
    [System.Serializable]
    public struct Button {
        /// <summary>
        /// Name defaults to the transform's name when null. Center divides the rect center by the
        /// screen size, e.g. (540, 1170) on 1080x2340 gives (0.5, 0.5). A missing canvas camera
        /// surfaces as ScreenInfoException.
        /// </summary>
        public static Button FromTransform(RectTransform Transform, string Name = null, string ID = "") {
            Rect rect;
            float ScreenWidth;
            float ScreenHeight;

            try {
                rect = UIUtils.GetScreenSpaceRect(Transform, out ScreenWidth, out ScreenHeight);
            } catch (ScreenInfoException e) {
                throw e;
            }

            return new Button {
                Name = Name == null? Transform.name : Name,
                Id = ID,
                Center = new Vector2(rect.center.x / ScreenWidth, rect.center.y / ScreenHeight),
                PositionRect = rect
            };
        }
        
        public string Name;
        public string Id;
        public Vector2 Center;
        public Rect PositionRect;
    }
    
    [System.Serializable]
    public struct TextBox {
        /// <summary>
        /// Works like Button.FromTransform but records only the name, id and rect, without a
        /// normalized center.
        /// </summary>
        public static TextBox FromTransform(RectTransform Transform, string Name = null, string ID = "") {
            Rect rect;
            float ScreenWidth;
            float ScreenHeight;

            try {
                rect = UIUtils.GetScreenSpaceRect(Transform, out ScreenWidth, out ScreenHeight);
            } catch (ScreenInfoException e) {
                throw e;
            }

            return new TextBox {
                Name = Name == null ? Transform.name : Name,
                Id = ID,
                PositionRect = rect
            };
        }

        public string Name;
        public string Id;
        public Rect PositionRect;
    }
    
    internal static class UIUtils {
        /// <summary>
        /// Requires a Canvas on the transform or a parent. The returned rect measures y from the
        /// top of the screen, and the out sizes are the camera's pixel size or the screen size,
        /// matching the branch taken.
        /// </summary>
        internal static Rect GetScreenSpaceRect(RectTransform Transform, out float ScreenWidth, out float ScreenHeight)
        {
            Canvas canvas = Transform.GetComponentInParent<Canvas>();
            
            // World-space and camera canvases must be projected through their camera, so a missing
            // camera throws ScreenInfoException.
            if (canvas.renderMode == RenderMode.WorldSpace || canvas.renderMode == RenderMode.ScreenSpaceCamera) {
                Camera RenderCamera = canvas.worldCamera;
                if (RenderCamera == null) {
                    throw new ScreenInfoException("No Camera attached for Transform " + Transform.name);
                }
                
                ScreenWidth = RenderCamera.pixelWidth;
                ScreenHeight = RenderCamera.pixelHeight;
                
                // Get World Corners for this element
                Vector3[] Corners = new Vector3[4];
                Vector3[] Points = new Vector3[2];
                Transform.GetWorldCorners(Corners);
                
                // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so these
                // are the top-left and bottom-right corners in screen pixels.
                Points[0] = (Vector3) RectTransformUtility.WorldToScreenPoint(RenderCamera, Corners[1]);
                Points[1] = (Vector3) RectTransformUtility.WorldToScreenPoint(RenderCamera, Corners[3]);
                
                // Flip Screen Y Coordinate
                Points[0].y = RenderCamera.pixelHeight - Points[0].y;
                Points[1].y = RenderCamera.pixelHeight - Points[1].y;
                
                // After the flip, top-left (100, 900) and bottom-right (300, 800) on a 1000-pixel
                // camera become (100, 100) and (300, 200), giving Rect(100, 100, 200, 100).
                return new Rect(Points[0], Points[1] - Points[0]);
            }
            
            Rect ElementRect = Transform.rect;
            // Overlay canvases need no camera: the world position is taken as screen pixels, and
            // the rect size is scaled by lossyScale.
            Vector2 Size = Vector2.Scale(ElementRect.size, Transform.lossyScale);

            // Pivot offsets turn the pivot position into the top-left corner: position (500, 600),
            // size (200, 100) and pivot 0.5 on a 1000-pixel screen give (400, 350).
            var TopLeft = new Vector2()
            {
                x = Transform.position.x - (Transform.pivot.x * Size.x),
                // Flip Screen Y Coordinate
                y = Screen.height - Transform.position.y - ((1 - Transform.pivot.y) * Size.y)
            };

            ScreenWidth = Screen.width;
            ScreenHeight = Screen.height;
            return new Rect(TopLeft, Size);
        }
    }

    public class ScreenInfoException : System.Exception {
        /// <summary>
        /// The constructors are internal, so only this assembly can raise the exception.
        /// </summary>
        internal ScreenInfoException(string What, System.Exception InnerException) : base(What, InnerException) { }
        internal ScreenInfoException(string What) : base(What) { }
    }

    /// <summary>
    /// Every method has an empty body: the list adders return null, IsMarkedAsFailure returns false
    /// and GetFailureReason returns an empty string.
    /// </summary>
    public abstract class ScreenInfo {
        public void AddScreen(string Name, bool IsCompleted)
        {
        }

        public GenericUIList<Button> AddButtonList(string Name, int Count)
        {
            return null;
        }

        public void AddButton(Button Btn)
        {
        }
        
        public GenericUIList<TextBox> AddTextBoxList(string Name, int Count)
        {
            return null;
        }

        public void AddTextBox(TextBox TxtBox)
        {
        }
        
        public void MarkAsFailed(string FailReason)
        {
        }

        internal bool IsMarkedAsFailure()
        {
            return false;
        }

        internal string GetFailureReason()
        {
            return "";
        }
    }

    public struct ExecCommandResult
    {
        // Empty String means no Response
        public string Response;
        // Empty String means no Error
        public string ErrorMessage;

        public int ErrorCode;

        /// <summary>
        /// ErrorCode 0 routes Message to Response and any other code routes it to ErrorMessage, so
        /// new ExecCommandResult(-13) has both strings empty.
        /// </summary>
        public ExecCommandResult(int ErrorCode, string Message = "") {
            this.ErrorCode = ErrorCode;
            if (ErrorCode == 0) {
                Response = Message;
                ErrorMessage = "";
            } else {
                Response = "";
                ErrorMessage = Message;
            }
        }

        /// <summary>
        /// Each of these properties builds a new value on every read.
        /// </summary>
        public static ExecCommandResult Success => new ExecCommandResult(0, "Success");
        public static ExecCommandResult NotSupported => new ExecCommandResult(-12);
        public static ExecCommandResult WrongParameters => new ExecCommandResult(-13);
    }

    public abstract class GenericUIList<T> {
        /// <summary>
        /// Returns this without storing the item, so calls can chain.
        /// </summary>
        public GenericUIList<T> AddItem(T Item)
        {
            return this;
        }
    }

    public static class QUASUSDK
    {
        public static string VERSION = "2.4.0";

        public static void Initialize(string GameName, string GameRevision)
        {
        }

        public static void RegisterExecCommandListener(ExecCommandCallback Callback)
        {
        }

        public static void UnregisterExecCommandListener(ExecCommandCallback Callback)
        {
        }

        public static void RegisterGetScreenInfoListener(GetScreenInfoCallback Callback)
        {
        }

        public static void UnregisterGetScreenInfoListener(GetScreenInfoCallback Callback)
        {
        }

        public static void AddLog(LogLevel Level, string Message)
        {
        }

        public static void AddLogFormat(LogLevel Level, string Format, params object[] args)
        {
        }

        public static void RegisterGetPlayerProfileListener(GetPlayerProfileCallback Callback)
        {
        }

        public static void UnregisterGetPlayerProfileListener(GetPlayerProfileCallback Callback)
        {
        }

        /// <summary>
        /// Returns the shared null event so AddParam chains still work; the other members have
        /// empty bodies, and IsInitialized always reads false.
        /// </summary>
        public static AnalyticsEvent AddEvent(string EventName)
        {
            return AnalyticsEvent.NullEvent;
        }

        public static void AddAppEvent(AppEventType Type, int Id, string Desc, int Time)
        {
        }

        public static void AddAppEvent(AppEventType Type, int Id, string Desc)
        {
        }

        public static bool IsInitialized => false;

        public static void SetAndroidScreenshotType(ScreenshotType Type)
        {
        }
    }
}
