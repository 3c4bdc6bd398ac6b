using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZalsaRen.Red.WPF.Module.JsonConvertEntity
{
    /// <summary>
    /// Contain Json properties
    /// </summary>
    [DataContract]
    public class AnnotationJson
    {
        /// <summary>
        /// BookId
        /// </summary>
        [DataMember]
        public int BookId { get; set; }
        /// <summary>
        /// TocId
        /// </summary>
        [DataMember]
        public int TocId { get; set; }
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public string ID { get; set; }
        /// <summary>
        /// TagColors
        /// </summary>
        [DataMember]
        public List<string> TagColors { get; set; }
        /// <summary>
        /// StartXpath
        /// </summary>
        [DataMember]
        public string StartXpath { get; set; }
        /// <summary>
        /// StartXpathOffset
        /// </summary>
        [DataMember]
        public int StartXpathOffset { get; set; }
        /// <summary>
        /// StartDocId
        /// </summary>
        [DataMember]
        public string StartDocId { get; set; }
        /// <summary>
        /// EndXpath
        /// </summary>
        [DataMember]
        public string EndXpath { get; set; }
        /// <summary>
        /// EndXpathOffset
        /// </summary>
        [DataMember]
        public int EndXpathOffset { get; set; }
        /// <summary>
        /// EndDocId
        /// </summary>
        [DataMember]
        public string EndDocId { get; set; }
        /// <summary>
        /// IsNote
        /// </summary>
        [DataMember]
        public Boolean IsNote { get; set; }
    }

    /// <summary>
    /// Holds data for embedded help position
    /// </summary>
    [DataContract]
    public class HelpScreenPosition
    {
        /// <summary>
        /// Window width
        /// </summary>
        [DataMember]
        public double WindowsWidth { get; set; }

        /// <summary>
        /// Window height
        /// </summary>
        [DataMember]
        public double WindowsHeight { get; set; }  

        /// <summary>
        /// Slide top offset
        /// </summary>
        [DataMember]
        public double SlideTopOffset { get; set; }

        /// <summary>
        /// Bullet bottom offset
        /// </summary>
        [DataMember]
        public double BulletBottomOffset { get; set; }    
     
        /// <summary>
        /// Blur background file path
        /// </summary>
        [DataMember]
        public string BlurBackgroundPath { get; set; }      
    }

    /// <summary>
    /// Holds data for view tour position
    /// </summary>
    [DataContract]
    public class ViewTourPosition
    {
        /// <summary>
        /// Window width
        /// </summary>
        [DataMember]
        public double WindowsWidth { get; set; }

        /// <summary>
        /// Window height
        /// </summary>
        [DataMember]
        public double WindowsHeight { get; set; }
    }
}
