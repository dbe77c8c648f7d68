namespace PhotoSync.Properties {

    /// <summary>The program's icons and pictures (src/Resources), looked up by name.</summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PhotoSync.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static global::System.Drawing.Icon animate_0 {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("animate_0", Culture)));
            }
        }

        internal static global::System.Drawing.Icon animate_1 {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("animate_1", Culture)));
            }
        }

        internal static global::System.Drawing.Icon animate_2 {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("animate_2", Culture)));
            }
        }

        internal static global::System.Drawing.Icon animate_3 {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("animate_3", Culture)));
            }
        }

        internal static global::System.Drawing.Icon error {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("error", Culture)));
            }
        }

        internal static global::System.Drawing.Icon photosync {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("photosync", Culture)));
            }
        }

        internal static global::System.Drawing.Bitmap L_48 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("L_48", Culture)));
            }
        }

        internal static global::System.Drawing.Bitmap L_72 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("L_72", Culture)));
            }
        }

        internal static global::System.Drawing.Bitmap appicon_128 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("appicon_128", Culture)));
            }
        }

        internal static global::System.Drawing.Bitmap spinner {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("spinner", Culture)));
            }
        }

        internal static global::System.Drawing.Bitmap syncButton_32 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("syncButton_32", Culture)));
            }
        }

        internal static global::System.Drawing.Bitmap drag_and_drop {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("drag_and_drop", Culture)));
            }
        }

        internal static global::System.Drawing.Bitmap photo {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("photo", Culture)));
            }
        }

        internal static global::System.Drawing.Bitmap video {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("video", Culture)));
            }
        }
    }
}
