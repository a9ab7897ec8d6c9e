/*
 * Wraps the ffmpeg command-line tool. Settings are held in fields, turned into argument strings,
 * and each operation starts an external process. MakeFile either copies an .flv input as is or
 * runs ffmpeg to convert it, waits for that run, and then starts flvmdi.exe from ffmpeg's folder
 * on the output. MakePicture and MakePic start ffmpeg to grab one frame as an image and do not
 * wait for it. Input and output paths must be set, through a constructor or properties, before
 * these calls.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;

namespace Spaces.Video
{
    /// <summary>
    /// ffmpeg封装类 
    /// </summary>
    public class FFMpeg
    {
        private string title;
        private string inputFile;
        private string outputFile;
        private string outputPicture;
        /// <summary>
        /// Runs when the object is constructed, so each FFMpeg reads the video config once and can
        /// be pointed elsewhere through FFMpegPath.
        /// </summary>
        private string ffmpegPath = VideoConfig.GetVideoConfig().FFMpegPath;
        private string savePath = @"N:\BelraLor\blog\Video";
        /// <summary>
        /// These defaults go into every conversion command unless changed: 15 fps, 320x240, a
        /// bitrate of 500, and the public fields ab and ar as audio settings.
        /// </summary>
        private int fps = 15;
        private string size = "320x240";
        private int codeRate = 500;
        public int ab = 56;
        public int ar = 22050;

        /// <summary>
        /// {0} receives the quoted input and {1} the quoted picture path. The leading -y lets
        /// ffmpeg overwrite an existing picture.
        /// </summary>
        private string makePicFormat = "-y -t 0.001   -i {0} -ss 8 -f image2 {1}";

        /// <summary>
        /// ffmpeg可执行文件路径 
        /// </summary>
        public string FFMpegPath
        {
            get 
            {
                return ffmpegPath; 
            }
            set 
            {
                ffmpegPath = value; 
            }
        }

        /// <summary>
        /// 导出文件保存的路径 
        /// </summary>
        public string SavePath
        {
            get { return savePath; }
            set { savePath = value; }
        }

        /// <summary>
        /// 给定输入输出构造FFMpeg对象 
        /// </summary>
        /// <param name="input">被转换的视频文件路径 或其他多媒体文件 </param>
        /// <param name="output">输出文件路径 </param>
        /// <param name="outPic">输出图片路径 </param>
        public FFMpeg(string input, string output,string outPic)
        {
            outputPicture = outPic;
            inputFile = input;
            outputFile = output;
        }

        /// <summary>
        /// 给定输入输出构造FFMpeg对象 
        /// </summary>
        /// <param name="input">被转换的视频文件路径 或其他多媒体文件 </param>
        /// <param name="output">输出文件路径 </param>
        public FFMpeg(string input, string output)
        {
            inputFile = input;
            outputFile = output;
        }

        /// <summary>
        /// flv文件标题 
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// 视频每秒帧数 
        /// </summary>
        public int FPS
        {
            get { return fps; }
            set { fps = value; }
        }

        /// <summary>
        /// 输入文件名 
        /// </summary>
        public string InputFile
        {
            get { return inputFile; }
            set { inputFile = value; }
        }

        /// <summary>
        /// 输出文件名
        /// </summary>
        public string OutputFile
        {
            get { return outputFile; }
            set { outputFile = value; }
        }

        /// <summary>
        /// 视频画面尺寸
        /// </summary>
        public string Size
        {
            get { return size; }
            set { size = value; }
        }

        /// <summary>
        /// 比特率 
        /// </summary>
        public int CodeRate
        {
            get { return codeRate; }
            set { codeRate = value; }
        }

        /// <summary>
        /// 将参数用引号括起，避免参数中的空格或引号改变命令行 
        /// </summary>
        private static string Quote(string arg)
        {
            // A null argument becomes "". Embedded double quotes are dropped rather than escaped,
            // so a"b becomes "ab".
            if (arg == null) return "\"\"";
            return "\"" + arg.Replace("\"", "") + "\"";
        }

        /// <summary>
        /// 生成转换文件的命令行参数 
        /// </summary>
        /// <returns>命令行参数 </returns>
        public string MakeFileCommand()
        {
            //ffmpeg -y   -i movie.mpg -s 320x240 -b 500 -r 15 -ar 22050 -title  hello  flv.flv
            StringBuilder sb = new StringBuilder();
            // With the defaults, input movie.mpg, output out.flv and no title, the result is ' -y
            // -i "movie.mpg"  -s 320x240  -r 15  -b 500  -ab 56  -ar 22050 "out.flv"'. Size is
            // inserted without quotes.
            sb.Append(" -y ");
            sb.AppendFormat(" -i {0} ", Quote(inputFile));

            if (!string.IsNullOrEmpty(title))
            {
                sb.AppendFormat(" -title {0} ", Quote(title));
            }

            sb.AppendFormat(" -s {0} ", this.Size);
            sb.AppendFormat(" -r {0} ", this.fps);
            sb.AppendFormat(" -b {0} ", this.codeRate);
            sb.AppendFormat(" -ab {0} ", ab);
            sb.AppendFormat(" -ar {0} ", ar);
            sb.Append(Quote(outputFile));

            return sb.ToString();
        }

        /// <summary>
        /// 输出图片
        /// </summary>
        public string OutputPicture
        {
            get { return outputPicture; }
            set { outputPicture = value; }
        }

        /// <summary>
        /// 生成指定文件 
        /// </summary>
        public void MakeFile()
        {
            //如果是flv 格式 直接复制
            if (Path.GetExtension(inputFile).ToLower() == ".flv")
            {
                File.Copy(inputFile, outputFile);
            }
            else
            {

                ProcessStartInfo info = new ProcessStartInfo(ffmpegPath, MakeFileCommand()); ;
                // Process.Start can return null, in which case there is no wait. The exit code is
                // not checked before RepairFile runs.
                using (Process convert = Process.Start(info))
                {
                    if (convert != null) convert.WaitForExit();
                }

                //修复文件头
                RepairFile();
            }
        }

        public void RepairFile()
        {
            //ffmpeg  的路径
            string path = Path.GetDirectoryName(ffmpegPath);

            //flvmdi 的路径
            string flvemd = Path.Combine(path, "flvmdi.exe");
            ProcessStartInfo help = new ProcessStartInfo(flvemd,string.Format(" {0} /k >>{1}.txt",Quote(outputFile),outputFile));
            Process.Start(help);
        }

        /// <summary>
        /// 使用指定参数 生成文件图片 
        /// </summary>
        /// <param name="picture">图片路径 </param>
        public void MakePicture(string picture)
        {
            // Saves the picture path into the field, so a later MakePic uses this path too. The
            // process is not awaited.
            outputPicture = picture;
            string cmdStr = string.Format(makePicFormat, Quote(inputFile), Quote(outputPicture));

            ProcessStartInfo info = new ProcessStartInfo(ffmpegPath, cmdStr);
            Process.Start(info);            
        }

        /// <summary>
        /// 生成默认的图片 
        /// </summary>
        public void MakePic()
        {
            // Uses the picture path given to the three-argument constructor or set through
            // OutputPicture. If none was set, Quote turns the null into "".
            string cmdStr = string.Format(makePicFormat, Quote(inputFile), Quote(outputPicture));

            ProcessStartInfo info = new ProcessStartInfo(ffmpegPath, cmdStr);
            Process.Start(info);
        }
    }
}
