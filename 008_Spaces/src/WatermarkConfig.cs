/*
 * Describes how a watermark is drawn on images (text or image, position, quality, font, colour,
 * transparency) and converts itself to and from a byte array with BinaryFormatter. Setters cut the
 * text length and reset values outside 0–100. The image properties build web and disk paths under
 * systemFiles/Watermark, falling back to default.gif. Reading bytes back goes through a binder
 * that accepts only this class and its two enum types, and a failure during deserialization yields
 * null instead of an exception.
 */
using System;
using System.Drawing;

namespace Spaces
{
    /// <summary>
    /// 添加图片水印配置
    /// </summary>
    [Serializable]
    public class WatermarkConfig
    {
        #region private

        // 水印模式：默认为”仅文字“
        private WatermarkMode watermarkMode = Spaces.WatermarkMode.Text;
        // 水印文字：最大长度，255 个字符
        private string signText = "DemoSite";
        // 水印图片：水印图片文件名
        private string signImageName;
        // 水印位置：默认值为“右下”
        private WatermarkDirection watermarkDirection = Spaces.WatermarkDirection.BottomRight;
        // 图片质量：范围在 0～100 之间
        private int quality = 100;
        // 字体颜色：
        private string color;
        // 字体名称
        private string fontName = FontFamily.GenericSerif.Name;
        // 字体大小
        private int fontSize = 28;
        // 透明度
        private int transparency;

        #endregion

        #region 构造函数

        public WatermarkConfig()
        { }

        #endregion

        public WatermarkMode WatermarkMode
        {
            get { return watermarkMode; }
            set { watermarkMode = value; }
        }

        public string SignText
        {
            get {return signText;}
            set 
            {
                // Text longer than 255 characters is cut to its first 255; a null value throws
                // NullReferenceException on Length.
                if (value.Length > 255)
                    signText = value.Substring(0, 255);
                else
                    signText = value;
            }
        }

        public string SignImageURL
        {
            get
            {
                // URL form under the application path with forward slashes. SignImagePath gives
                // the same file on disk, and an empty or null name maps to default.gif in both.
                if (!string.IsNullOrEmpty(signImageName))
                    return string.Format("{0}/systemFiles/Watermark/{1}", Globals.ApplicationPath, signImageName);
                else
                    return string.Format("{0}/systemFiles/Watermark/default.gif", Globals.ApplicationPath);
            }
        }

        public string SignImagePath
        {
            get
            {
                // Disk path with backslashes under Globals.PhysicalPath, equal to WatermarkFileDir
                // plus the file name.
                if (!string.IsNullOrEmpty(signImageName))
                    return string.Format("{0}\\systemFiles\\Watermark\\{1}", Globals.PhysicalPath, signImageName);
                else
                    return string.Format("{0}\\systemFiles\\Watermark\\default.gif", Globals.PhysicalPath);
            }
        }

        public string WatermarkFileDir
        {
            get 
            {
                return string.Format("{0}\\systemFiles\\Watermark\\", Globals.PhysicalPath);
            }
        }
        public string SignImageName
        {
            get { return signImageName; }
            set { signImageName = value; }
        }

        public WatermarkDirection WatermarkDirection
        {
            get { return watermarkDirection; }
            set { watermarkDirection = value; }
        }

        public string Color
        {
            get { return color; }
            set { color = value; }
        }

        public int Quality
        {
            get { return quality; }
            set
            {
                // Out-of-range values reset to 100 rather than to the nearest bound, so 150 and -1
                // both give 100.
                if (value < 0 || value > 100)
                    quality = 100;
                else
                    quality = value;
            }
        }
        

        public int Transparency
        {
            get { return transparency; }
            set 
            {
                // Same rule as Quality, so an out-of-range value gives 100 even though the field
                // starts at 0.
                if (value < 0 || value > 100)
                    transparency = 100;
                else
                    transparency = value;
            }
        }

        public string FontName
        {
            get { return fontName; }
            set { fontName = value; }
        }

        public int FontSize
        {
            get { return fontSize; }
            set { fontSize = value; }
        }


        #region 将本配置包装成byte[]

        public static implicit operator byte[](WatermarkConfig layout)
        {
            // 将列表创建为 byte[]
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.MemoryStream ms = new System.IO.MemoryStream();

            // 系列化 + 写入
            binaryFormatter.Serialize(ms, layout);
            // Rewinding is needed before Read; from the end of the stream Read would copy nothing.
            ms.Position = 0;

            // 将流转字节数组
            byte[] serialized = new byte[ms.Length];
            ms.Read(serialized, 0, serialized.Length);
            ms.Close();

            return serialized;
        }

        public static implicit operator WatermarkConfig(byte[] serialized)
        {
            // serialized must not be null, since Length is read before the try. An empty array
            // returns null.
            WatermarkConfig layout = null;

            // 判断是否含有布局数据
            if (serialized.Length == 0)
                return layout;

            try
            {
                // 将列表创建为 byte[]
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The binder limits which type names may be created. A name outside its list
                // throws SerializationException, which the catch below turns into a null result.
                binaryFormatter.Binder = new WatermarkConfigBinder();
                System.IO.MemoryStream ms = new System.IO.MemoryStream();

                // 系列化 + 写入
                ms.Write(serialized, 0, serialized.Length);
                // Rewind so Deserialize starts at the first byte just written.
                ms.Position = 0;

                // 反系列化 布局数据 
                layout = (WatermarkConfig)binaryFormatter.Deserialize(ms);
                ms.Close();
            }
            catch
            {
                // 转型失败
            }

            return layout;
        }

        /// <summary>
        /// 反系列化时只允许水印配置本身的类型
        /// </summary>
        private sealed class WatermarkConfigBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Matches on full type name only and ignores assemblyName, so these names bind to the
            /// local types whatever assembly the payload gives.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(WatermarkConfig).FullName)
                    return typeof(WatermarkConfig);
                if (typeName == typeof(WatermarkMode).FullName)
                    return typeof(WatermarkMode);
                if (typeName == typeof(WatermarkDirection).FullName)
                    return typeof(WatermarkDirection);

                throw new System.Runtime.Serialization.SerializationException("Type not allowed: " + typeName);
            }
        }

        #endregion

    }
}
