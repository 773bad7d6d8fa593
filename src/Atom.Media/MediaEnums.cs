namespace Atom.Media {

    /// <summary>
    /// Holds the enumerations of the <c>Atom.Media</c> assembly.
    /// </summary>
    public static class MediaEnums {

        /// <summary>
        /// Enumerates over the valid extensions of media file supported by our selected media player <c>VLC</c>.
        /// </summary>
        public enum MediaFileExtension {

            #region Audio Videos.

            /// <summary>
            /// The enumeration constant <c>ASX</c> specifies Advanced Stream Redirector (ASX) file extensions.
            /// </summary>
            [System.ComponentModel.Description("Advanced Stream Redirector")]
            ASX,

            /// <summary>
            /// The enumeration constant <c>DTS</c> specifies Digital Theater Systems audio S/PDIF DTS file extensions.
            /// </summary>
            [System.ComponentModel.Description("Digital Theater Systems Audio File")]
            DTS,

            /// <summary>
            /// The enumeration constant <c>GXF</c> specifies General eXchange Format (GXF) audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("General eXchange Format")]
            GXF,

            /// <summary>
            /// The enumeration constant <c>M2V</c> specifies MPEG-2 audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("MPEG-2 Video")]
            M2V,

            /// <summary>
            /// The enumeration constant <c>M3U</c> specifies MP3 Uniform Resource Locator (M3U) playlist file extensions.
            /// </summary>
            [System.ComponentModel.Description("MP3 Uniform Resource Locator")]
            M3U,

            /// <summary>
            /// The enumeration constant <c>M4V</c> specifies MPEG-4 audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("MPEG-4 Video File")]
            M4V,

            /// <summary>
            /// The enumeration constant <c>MPEG1</c> specifies MPEG-1 audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("MPEG-1 Video")]
            MPEG1,

            /// <summary>
            /// The enumeration constant <c>MPEG2</c> specifies MPEG-2 audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("MPEG-2 Video ")]
            MPEG2,

            /// <summary>
            /// The enumeration constant <c>MTS</c> specifies MPEG Transport Stream (MTS) audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("AVCHD Video File")]
            MTS,

            /// <summary>
            /// The enumeration constant <c>MXF</c> specifies Material eXchange Format (MXF) audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("Material eXchange Format")]
            MXF,

            /// <summary>
            /// The enumeration constant <c>OGM</c> specifies Ogg Media Streaming Video (OGM) audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("Ogg Multimedia Container File")]
            OGM,

            /// <summary>
            /// The enumeration constant <c>PLS</c> specifies playlist (PLS) file extensions.
            /// </summary>
            [System.ComponentModel.Description("Playlist")]
            PLS,

            #endregion Audio Videos.

            #region Video Files.

            /// <summary>
            /// The enumeration constant <c>BUP</c> specifies DVD backup files.
            /// </summary>
            [System.ComponentModel.Description("DVD Information File")]
            BUP,

            /// <summary>
            /// The enumeration constant <c>A52</c> specifies A/52 Coding Standards and laser disc system AC-3 audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("Dolby Digital AC-3 Compressed Audio File")]
            A52,

            /// <summary>
            /// The enumeration constant <c>AAC</c> specifies Advanced Audio Coding (AAC) audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("Advanced Audio Coding Compressed Audio File")]
            AAC,

            /// <summary>
            /// The enumeration constant <c>B4S</c> specifies Winamp 3+ Playlist audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("Winamp 3+ Playlist")]
            B4S,

            /// <summary>
            /// The enumeration constant <c>CUE</c> specifies cue sheet (CUE) file extensions.
            /// </summary>
            [System.ComponentModel.Description("Cue Sheet")]
            CUE,

            /// <summary>
            /// The enumeration constant <c>DIVX</c> specifies DivX movie audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("DivX Movie")]
            DIVX,

            /// <summary>
            /// The enumeration constant <c>DV</c> specifies digital camera formats audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("Digital Video")]
            DV,

            /// <summary>
            /// The enumeration constant <c>FLV</c> specifies Adobe Flash audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("Flash Video")]
            FLV,

            /// <summary>
            /// The enumeration constant <c>M1V</c> specifies MPEG-1 audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("MPEG-1 Video")]
            M1V,

            /// <summary>
            /// The enumeration constant <c>M2TS</c> specifies MPEG2 BDAV audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("MPEG-2 Transport Stream Videos")]
            M2TS,

            /// <summary>
            /// The enumeration constant <c>MKV</c> specifies Matroska Video (MKV) audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("Matroska Video Stream ")]
            MKV,

            /// <summary>
            /// The enumeration constant <c>MOV</c> specifies QuickTime File Format (MOV) audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("Apple QuickTime Movie")]
            MOV,

            /// <summary>
            /// The enumeration constant <c>MPEG4</c> specifies MPEG-4 audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("MPEG-4 Video")]
            MPEG4,

            /// <summary>
            /// The enumeration constant <c>OMA</c> specifies OpenMG audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("OpenMG Audio File")]
            OMA,

            /// <summary>
            /// The enumeration constant <c>SPX</c> specifies Ogg Speex (SPX) audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("Ogg Speex Audio File")]
            SPX,

            /// <summary>
            /// The enumeration constant <c>TS</c> specifies DVD video (TS) file extensions.
            /// </summary>
            [System.ComponentModel.Description("DVD Video")]
            TS,

            /// <summary>
            /// The enumeration constant <c>VLC</c> specifies VLC media file (VLC) audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("VLC Media Player Data")]
            VLC,

            /// <summary>
            /// The enumeration constant <c>VOB</c> specifies DVD Movie VOB audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("DVD Video Object")]
            VOB,

            /// <summary>
            /// The enumeration constant <c>XSPF</c> specifies XML Shareable Playlist Format (XSPF) audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("XML Shareable Playlist Format")]
            XSPF,

            /// <summary>
            /// The enumeration constant <c>DAT</c> specifies Video CD files.
            /// </summary>
            [System.ComponentModel.Description("VCD Video")]
            DAT,

            /// <summary>
            /// The enumeration constant <c>BIN</c> specifies binary image file extensions.
            /// </summary>
            [System.ComponentModel.Description("Binary DVD Video")]
            BIN,

            /// <summary>
            /// The enumeration constant <c>IFO</c> specifies DVD information file extensions.
            /// </summary>
            [System.ComponentModel.Description("DVD Information File")]
            IFO,

            /// <summary>
            /// The enumeration constant <c>PART</c> specifies partially downloaded file extensions.
            /// </summary>
            [System.ComponentModel.Description("Partially Downloaded File")]
            PART,

            #endregion Video Files.

            #region Audio Files.

            /// <summary>
            /// The enumeration constant <c>AVI</c> specifies Audio Video Interleave (AVI) audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("Audio Video Interleave")]
            AVI,

            /// <summary>
            /// The enumeration constant <c>MPEG</c> specifies MPEG video file extensions.
            /// </summary>
            [System.ComponentModel.Description("MPEG Video")]
            MPEG,

            /// <summary>
            /// The enumeration constant <c>MPG</c> specifies MPEG-1 Video (MPG) audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("MPEG Video")]
            MPG,

            /// <summary>
            /// The enumeration constant <c>FLAC</c> specifies Free Lossless Audio Codec (FLAC) compressed audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("Free Lossless Audio Codec Compressed Audio FIle")]
            FLAC,

            /// <summary>
            /// The enumeration constant <c>M4A</c> specifies MPEG-4 Audio (M4A) audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("MPEG-4 Audio File")]
            M4A,

            /// <summary>
            /// The enumeration constant <c>MP1</c> specifies MPEG-1, Layer I audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("MPEG-1 Audio Layer I")]
            MP1,

            /// <summary>
            /// The enumeration constant <c>OGG</c> specifies Ogg Streaming Audio (OGG) audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("Ogg Multimedia Container File")]
            OGG,

            /// <summary>
            /// The enumeration constant <c>WAV</c> specifies Waveform Audio (WAV) audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("Waveform Audio")]
            WAV,

            /// <summary>
            /// The enumeration constant <c>XM</c> specifies EXtended MOdule (XM) audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("Extended Module Audio File")]
            XM,

            /// <summary>
            /// The enumeration constant <c>SRT</c> specifies media subtitles (SRT) file extensions.
            /// </summary>
            [System.ComponentModel.Description("DVD Subtitles File")]
            SRT,

            #endregion Audio Files.

            #region Compressed Audio Files.

            /// <summary>
            /// The enumeration constant <c>WMV</c> specifies Windows Media Video (WMV) file extensions.
            /// </summary>
            [System.ComponentModel.Description("Windows Media Video")]
            WMV,

            /// <summary>
            /// The enumeration constant <c>AC3</c> specifies A/52 Stream (AC3) audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("Dolby Digital AC-3 Compressed Audio File")]
            AC3,

            /// <summary>
            /// The enumeration constant <c>ASF</c> specifies Advanced Systems Format (ASF) video file extensions.
            /// </summary>
            [System.ComponentModel.Description("Advanced Systems Format Video")]
            ASF,

            /// <summary>
            /// The enumeration constant <c>MOD</c> specifies MOD audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("MOD Audio File")]
            MOD,

            /// <summary>
            /// The enumeration constant <c>MP2</c> specifies MPEG-1, audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("MPEG-1 Audio Layer II")]
            MP2,

            /// <summary>
            /// The enumeration constant <c>MP3</c> specifies MP3 audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("MPEG-1 Audio Layer 3")]
            MP3,

            /// <summary>
            /// The enumeration constant <c>MP4</c> specifies MPEG-4 Part 14 (MP4) audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("MPEG-4 Part 14 Multimedia Container")]
            MP4,

            /// <summary>
            /// The enumeration constant <c>WMA</c> specifies Windows Media Audio (WMA) audio file extensions.
            /// </summary>
            [System.ComponentModel.Description("Windows Media Audio File")]
            WMA,

            /// <summary>
            /// The enumeration constant <c>MKA</c> specifies Matroska Audio (MKA) compressed file extensions.
            /// </summary>
            [System.ComponentModel.Description("Matroska Audio Stream ")]
            MKA,

            /// <summary>
            /// The enumeration constant <c>M4P</c> specifies Fairplay-protected MPEG-4 media file extensions.
            /// </summary>
            [System.ComponentModel.Description("Protected AAC File")]
            M4P,

            /// <summary>
            /// The enumeration constant <c>3GP</c> specifies 3GPP audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("3G Mobile Phone Video")]
            _3GP,

            /// <summary>
            /// The enumeration constant <c>3G2</c> specifies 3GPP2 audio video file extensions.
            /// </summary>
            [System.ComponentModel.Description("3G Mobile Phone Video")]
            _3G2,

            #endregion Compressed Audio Files.
        }
    }
}
