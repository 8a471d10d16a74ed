// Values from aapt (Debian) over Resources/ (its drawable/ and layout/) with Properties/AndroidManifest.xml: the ids of the head's own resources.
namespace ZalraLin.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            /// <summary>
            /// Ids follow aapt's package, type and entry layout: 7f, then 02 drawable, 03 layout,
            /// 04 id. They must match what aapt assigns.
            /// </summary>
            public const int pin_campsite_selected = 0x7f020000;
            public const int pin_campsite_unselected = 0x7f020001;
        }

        public partial class Layout
        {
            public const int marker = 0x7f030000;
        }

        public partial class Id
        {
            public const int MarkerTitle = 0x7f040000;
            public const int MarkerSubtitle = 0x7f040001;
            public const int iv_marker_from = 0x7f040002;
            public const int tv_marker_from = 0x7f040003;
            public const int ImgCoupon = 0x7f040004;
            public const int tv_coupons = 0x7f040005;
        }
    }
}
