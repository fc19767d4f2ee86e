using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Permissions;

namespace MSAPI
{
    /// <summary>
    /// Fields mirror the Win32 BITMAPINFOHEADER in declaration order, so reordering or retyping any
    /// field changes the layout the native call reads. With Pack = 2, nine ints and two Int16
    /// fields give 40 bytes.
    /// </summary>
    [StructLayout( LayoutKind.Sequential, Pack = 2 )]
    public struct BITMAPINFO
    {
        /// <summary>
        /// Specifies the size of the structure, in bytes.
        /// </summary>
        private int bmiHeader_biSize;

        /// <summary>
        /// Specifies the width of the bitmap, in pixels.
        /// </summary>
        private int bmiHeader_biWidth;

        /// <summary>
        /// Specifies the height of the bitmap, in pixels.
        /// </summary>
        private int bmiHeader_biHeight;
        
        /// <summary>
        /// Specifies the number of planes for the target device. This value must be set to 1.
        /// </summary>
        private Int16 bmiHeader_biPlanes;

        /// <summary>
        /// Specifies the number of bits per pixel.
        /// </summary>
        private Int16 bmiHeader_biBitCount;

        /// <summary>
        /// Specifies the type of compression of the bitmap.
        /// </summary>
        private int bmiHeader_biCompression;

        /// <summary>
        /// Specifies the size, in bytes, of the image.
        /// </summary>
        private int bmiHeader_biSizeImage;

        /// <summary>
        /// Specifies the horizontal resolution, in pixels per meter, of the target device for the bitmap.
        /// </summary>
        private int bmiHeader_biXPelsPerMeter;

        /// <summary>
        /// Specifies the vertical resolution, in pixels per meter, of the target device for the bitmap.
        /// </summary>
        private int bmiHeader_biYPelsPerMeter;

        /// <summary>
        /// Specifies the number of color indices in the color table that are actually used by the bitmap.
        /// </summary>
        private int bmiHeader_biClrUsed;

        /// <summary>
        /// Specifies the number of color indices that are considered important for displaying the bitmap.
        /// </summary>
        private int bmiHeader_biClrImportant;

        public int bmiHeader_bitmapSize
        {
            get { return this.bmiHeader_biSize; }
            set { this.bmiHeader_biSize = value; }
        }
        public int bmiHeader_bitmapWidth
        {
            get { return this.bmiHeader_biWidth; }
            set { this.bmiHeader_biWidth = value; }
        }
        public int bmiHeader_bitmapHeight
        {
            get { return this.bmiHeader_biHeight; }
            set { this.bmiHeader_biHeight = value; }
        }
        public Int16 bmiHeader_bitmapPlanes
        {
            get { return this.bmiHeader_biPlanes; }
            set { this.bmiHeader_biPlanes = value; }
        }
        public Int16 bmiHeader_bitmapBitCount
        {
            get { return this.bmiHeader_biBitCount; }
            set { this.bmiHeader_biBitCount = value; }
        }
        public int bmiHeader_bitmapCompression
        {
            get { return this.bmiHeader_biCompression; }
            set { this.bmiHeader_biCompression = value; }
        }
        public int bmiHeader_bitmapSizeImage
        {
            get { return this.bmiHeader_biSizeImage; }
            set { this.bmiHeader_biSizeImage = value; }
        }
        public int bmiHeader_bitmapXPelsPerMeter
        {
            get { return this.bmiHeader_biXPelsPerMeter; }
            set { this.bmiHeader_biXPelsPerMeter = value; }
        }
        public int bmiHeader_bitmapYPelsPerMeter
        {
            get { return this.bmiHeader_biYPelsPerMeter; }
            set { this.bmiHeader_biYPelsPerMeter = value; }
        }
        public int bmiHeader_bitmapClrUsed
        {
            get { return this.bmiHeader_biClrUsed; }
            set { this.bmiHeader_biClrUsed = value; }
        }
        public int bmiHeader_bitmapClrImportant
        {
            get { return this.bmiHeader_biClrImportant; }
            set { this.bmiHeader_biClrImportant = value; }
        }

        /// <summary>
        /// init method
        /// </summary>
        /// <param name="width">width</param>
        /// <param name="height">height</param>
        /// <param name="bpp">bit per pixel</param>
        public BITMAPINFO( int width, int height, Int16 bpp )
        {
            //Size of this structure
            this.bmiHeader_biSize = Marshal.SizeOf( typeof( BITMAPINFO ) );
            //size
            this.bmiHeader_biWidth = width;
            // A positive height describes a bottom-up bitmap and a negative height a top-down one,
            // so the caller's sign is passed through unchanged.
            this.bmiHeader_biHeight = height;

            // GDI requires exactly one plane; any other value makes the header invalid.
            this.bmiHeader_biPlanes = 1;
            // set bits per pixel
            this.bmiHeader_biBitCount = bpp;
            // Zero is BI_RGB, meaning uncompressed pixels. That is also why the image size may
            // stay zero here.
            this.bmiHeader_biCompression = 0;
            this.bmiHeader_biSizeImage = 0;
            // Zero resolution means no preferred device resolution is stated.
            this.bmiHeader_biXPelsPerMeter = 0;
            this.bmiHeader_biYPelsPerMeter = 0;
            // Zero color-table counts let GDI derive the table size from the bit count.
            this.bmiHeader_biClrUsed = 0;
            this.bmiHeader_biClrImportant = 0;
        }
    }

    /// <summary>
    /// Layout must match the Win32 BLENDFUNCTION: four bytes in this exact order. Default
    /// sequential layout keeps that order and needs no packing attribute.
    /// </summary>
    public struct BLENDFUNCTION
    {
        private byte blendOp;
        private byte blendFlags;
        /// <summary>
        /// This is applied to the whole source: 255 keeps the per-pixel alpha as is, and 0 makes
        /// the source fully transparent.
        /// </summary>
        private byte sourceConstantAlpha;
        /// <summary>
        /// When set to AC_SRC_ALPHA, the source bitmap must be 32 bits per pixel with premultiplied
        /// alpha.
        /// </summary>
        private byte alphaFormat;

        /// <summary>
        /// The only blend operation GDI defines is AC_SRC_OVER, which is 0.
        /// </summary>
        public byte BlendOp
        {
            get { return this.blendOp; }
            set { this.blendOp = value; }
        }
        /// <summary>
        /// GDI requires this to be 0.
        /// </summary>
        public byte BlendFlags
        {
            get { return this.blendFlags; }
            set { this.blendFlags = value; }
        }
        public byte SourceConstantAlpha
        {
            get { return this.sourceConstantAlpha; }
            set { this.sourceConstantAlpha = value; }
        }
        public byte AlphaFormat
        {
            get { return this.alphaFormat; }
            set { this.alphaFormat = value; }
        }
    }
}
