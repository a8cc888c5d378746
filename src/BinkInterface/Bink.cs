using System;
using System.Runtime.InteropServices;

namespace Cyrotor.Interop.Bink
{
    public static class Bink
    {

        private static BINKSNDSYSOPEN soundSystemOpen;

        public static int BinkSoundUseDirectSound(UIntPtr lpDS)
        {
            return BinkSetSoundSystem(soundSystemOpen = new BINKSNDSYSOPEN(BinkOpenDirectSound), lpDS);
        }
        public static int BinkSoundUseWaveOut(uint lpDS)
        {
            return BinkSetSoundSystem(soundSystemOpen = new BINKSNDSYSOPEN(BinkOpenWaveOut), (UIntPtr)lpDS);
        }

        public static int BinkSoundUseCoreAudio()
        {
            return BinkSetSoundSystem(soundSystemOpen = new BINKSNDSYSOPEN(BinkOpenRADSS), UIntPtr.Zero);
        }

        public static int BinkSoundUseOpenAL()
        {
            return BinkSetSoundSystem(soundSystemOpen = new BINKSNDSYSOPEN(Bink_OpenRADSS), UIntPtr.Zero);
        }
        //====================================
        //Bink platform specific common calls
        //====================================
        public delegate int BINKIOOPEN(IntPtr Bnkio, string name, UInt32 flags);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct BINKREALTIME
        {
            public UInt32 FrameNum;
            public UInt32 FrameRate;
            public UInt32 rameRateDiv;
            public UInt32 Frames;
            public UInt32 FramesTime;
            public UInt32 FramesVideoDecompTime;
            public UInt32 FramesAudioDecompTime;
            public UInt32 FramesReadTime;
            public UInt32 FramesIdleReadTime;
            public UInt32 FramesThreadReadTime;
            public UInt32 FramesBlitTime;
            public UInt32 ReadBufferSize;
            public UInt32 ReadBufferUsed;
            public UInt32 FramesDataRate;
        }
        
        public delegate int BINKSNDOPEN(IntPtr BnkSnd, UInt32 freq, Int32 bits, Int32 chans, UInt32 flags, IntPtr bink);
        
        public delegate BINKSNDOPEN BINKSNDSYSOPEN(UIntPtr param);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct BINKSUMMARY
        {
            public UInt32 Width;
            public UInt32 Height;
            public UInt32 TotalTime;
            public UInt32 FileFrameRate;
            public UInt32 FileFrameRateDiv;
            public UInt32 FrameRate;
            public UInt32 FrameRateDiv;
            public UInt32 TotalOpenTime;
            public UInt32 TotalFrames;
            public UInt32 TotalPlayedFrames;
            public UInt32 SkippedFrames;
            public UInt32 SkippedBlits;
            public UInt32 SoundSkips;

            public UInt32 TotalBlitTime;
            public UInt32 TotalReadTime;
            public UInt32 TotalVideoDecompTime;
            public UInt32 TotalAudioDecompTime;
            public UInt32 TotalIdleReadTime;
            public UInt32 TotalBackReadTime;
            public UInt32 TotalReadSpeed;
            public UInt32 SlowestFrameTime;
            public UInt32 Slowest2FrameTime;
            public UInt32 SlowestFrameNum;
            public UInt32 Slowest2FrameNum;
            public UInt32 AverageDataRate;
            public UInt32 AverageFrameSize;
            public UInt32 HighestMemAmount;
            public UInt32 TotalIOMemory;
            public UInt32 HighestIOUsed;
            public UInt32 Highest1SecRate;
            public UInt32 Highest1SecFrame;
        }
        
        //Track descriptor
        public struct BINKTRACK
        {
            UInt32 Frequency;      // frequency of this track (only used during opening)
            UInt32 Bits;         // bits          
            UInt32 Channels;       // number of channels 
            UInt32 MaxSize;      // size of the buffer needed

            IntPtr bink;     // handle to Bink
            UInt32 sndcomp;      // handle to the sound for this track
            Int32 trackindex;  // track index 
       }
        


        //The Bink text strings
        public static string BinkVersion = "2.2e";
        public static string BinkDate = "2013-09-09";


        //Opening/setup flags

        public static UInt32 BINKYAINVERT = 0x0000800;// pass this to the advanced I/O open if you want to invert the Y plane

        public static UInt32 BINKFRAMERATE = 0x0001000;// this version of Bink replaces the frame rate that was stored in the video file        
        public static UInt32 BINKPRELOADALL = 0x0002000;// read whole file into RAM, speeds up all Bink functions
        public static UInt32 BINKSNDTRACK = 0x0004000;// plays this sound track only
        public static UInt32 BINKOLDFRAMEFORMAT = 0x0008000;// use the old frame format for pre 1.70 files
        public static UInt32 BINKRBINVERT = 0x0010000;// decompress red and blue to inverted surfaces (negates them)
        public static UInt32 BINKGRAYSCALE = 0x0020000;// load/play as grayscale - Bink will zero out the chroma planes (forced for YUV surfaces)
        public static UInt32 BINKNOSKIP = 0x0080000;// don't skip if playing back slowly, must set this on every Bink call
        public static UInt32 BINKALPHA = 0x0100000;// force alpha plane decoding on, if it's avaliable
        public static UInt32 BINKNOFILLIOBUF = 0x0200000;// don't prefill the smushers, causes frame 0 to display a few msec later
        public static UInt32 BINKSIMULATE = 0x0400000;// sets simulation mode
        public static UInt32 BINKFILEHANDLE = 0x0800000;// pass in a valid win32 file handle duplicate with DuplicateHandle (use BinkOpenWinHandle)
        public static UInt32 BINKIOSIZE = 0x1000000;// pass in the IO size (use BinkSetIOSize)
        public static UInt32 BINKIOPROCESSOR = 0x2000000;// pass in the IO processor mask (use BinkSetIOSize)
        public static UInt32 BINKFROMMEMORY = 0x4000000;// disables C fio (use BinkOpenFromMemory)
        public static UInt32 BINKNOTHREADEDIO = 0x8000000;// disables threaded file IO for systems with more than one core

        //Internal flags

        public static UInt32 BINKNOFRAMEBUFFERS = 0x00000400; // frame buffers disabled?
        public static UInt32 BINKNOYPLANE = 0x00000200;// no y plane was detected
        public static UInt32 BINKRUNNINGASYNC = 0x00000100;// async I/O is running (internal - don't use)
        public static UInt32 BINKWILLLOOP = 0x00000080;// internal
        public static UInt32 BINKDONTCLOSETHREADS = 0x00000040;// don't close threads (internal)
        public static UInt32 BINKFILEOFFSET = 0x00000020;// starting offset (internal)



        //Surface types and BinkCopyToBuffer functions

        //Surface type
        public static UInt32 BINKSURFACEFAST;
        public static UInt32 BINKSURFACESLOW = 0x08000000;
        public static UInt32 BINKSURFACEDIRECT = 0x04000000;
        public static UInt32 BINKCOPYALL = 0x80000000;
        public static UInt32 BINKCOPY2XH = 0x10000000;
        public static UInt32 BINKCOPY2XHI = 0x20000000;
        public static UInt32 BINKCOPY2XW = 0x30000000;
        public static UInt32 BINKCOPY2XWH = 0x40000000;
        public static UInt32 BINKCOPY2XWHI = 0x50000000;
        public static UInt32 BINKCOPY1XI = 0x60000000;
        public static UInt32 BINKCOPYNOSCALING = 0x70000000;
        public static UInt32 BINKSURFACEP8;
        public static UInt32 BINKSURFACE24 = 1;     // RGB 24 bit - no alpha - RGB order 
        public static UInt32 BINKSURFACE24R = 2;     // RGB 24 bit - no alpha - BGR order 
        public static UInt32 BINKSURFACE32 = 3;     // RGBA 32 bit - alpha = 255 - RGB order 
        public static UInt32 BINKSURFACE32R = 4;     // RGBA 32 bit - alpha = 255 - BGR order 
        public static UInt32 BINKSURFACE32A = 5;     // RGBA 32 bit - alpha set - RGB order 
        public static UInt32 BINKSURFACE32RA = 6;     // RGBA 32 bit - alpha set - BGR order 
        public static UInt32 BINKSURFACE4444 = 7;     // RGBA 16 bit - 4444 format
        public static UInt32 BINKSURFACE5551 = 8;     // RGBA 16 bit - 5551 format 
        public static UInt32 BINKSURFACE555 = 9;     // RGB 16 bit - 555 format 
        public static UInt32 BINKSURFACE565 = 10;    // RGB 16 bit - 565 format 
        public static UInt32 BINKSURFACE655 = 11;    // RGB 16 bit - 655 format 
        public static UInt32 BINKSURFACE664 = 12;    // RGB 16 bit - 664 format
        public static UInt32 BINKSURFACEYUY2 = 13;    // 16 bit - YUYV
        public static UInt32 BINKSURFACEUYVY = 14;    // 16 bit - UYVY
        public static UInt32 BINKSURFACEYV12 = 15;    // planar - 2x2 required at end of buffer
        public static UInt32 BINKSURFACEMASK = 15;

        //Goto flags

        public static UInt32 BINKGOTOQUICK = 1;
        public static UInt32 BINKGOTOQUICKSOUND = 2;

        // Key frame flags
        public static Int32 BINKGETKEYPREVIOUS = 0;    // get position of keyframe previous or at thisframe (default)
        public static Int32 BINKGETKEYNEXT = 1;    // get position of keyframe equal to or after thisframe
        public static Int32 BINKGETKEYCLOSEST = 2;    // get closest keyframe to thisframe
        public static Int32 BINKGETKEYNOTEQUAL = 128;    // get closest keyframe to thisframe but NOT equal to

        // Flags for BinkDoFrame pieces
        public static UInt32 BINKDOFRAMEHALF1 = 0x0001; // do first half of frame
        public static UInt32 BINKDOFRAMEHALF2 = 0x0002; // do second half
        public static UInt32 BINKDOFRAMESTART = 0x0100; // do the first piece (video decompress)
        public static UInt32 BINKDOFRAMEEND = 0x0200; // do the last piece (sound decompress)

        //Platform type flags for BinkControlPlatformFeatures

        public static UInt32 BINKPLATFORMSOUNDTHREAD = 0x00000001; //The platform uses a separate thread for audio playback
        public static UInt32 BINKPLATFORMIOTHREAD = 0x00000002; //The platform uses a separate thread for fio/file IO operations

        public static UInt32 BINKPLATFORMASYNCTHREADS = 0x00000400; //The platform uses one or more worker thread for Bink processing

        //Control flags for BinkControlBackgroundIO

        public static UInt32 BINKBGIOSUSPEND = 0x00000001; //Suspend all file IO threads

        public static UInt32 BINKBGIORESUME = 0x00000002; //Resume all file IO threads

        public static UInt32 BINKBGIOWAIT = 0x80000000; //Wait until all background file IO calls complete

        //CPU feature flags (x86 PC only)

        public static UInt32 BINK_CPU_MMX = 0x00000001;
        
        public static UInt32 BINK_CPU_3DNOW = 0x00000002;
        
        public static UInt32 BINK_CPU_SSE = 0x00000004;
        
        public static UInt32 BINK_CPU_SSE2 = 0x00000008;
        
        //CPU feature flags (Mac only)

        public static UInt32 BINK_CPU_ALTIVEC = 0x00000001;


     
        //Pointer to the logo data
        [DllImport("binkw64", EntryPoint = "BinkLogoAddress")]
        public static extern IntPtr BinkLogoAddress();

        //Set the last error description
        [DllImport("binkw64", EntryPoint = "BinkSetError")]
        public static extern void BinkSetError([MarshalAs(UnmanagedType.LPStr)] string str);

        //Last error description (returns empty string if no error)
        [DllImport("binkw64", EntryPoint = "BinkGetError")]
        private static extern IntPtr BinkGetErrorPtr();

        public static string BinkGetError()
        {
            return Marshal.PtrToStringAnsi(BinkGetErrorPtr());
        }


        //Open a Bink file, ready for decompression
        [DllImport("binkw64", EntryPoint = "BinkOpen")]
        public static extern IntPtr BinkOpen([MarshalAs(UnmanagedType.LPStr)] string name, Int64 flags);

        //Open a Bink file asynchronously with extended information - may be called multiple times to request more information as it becomes avaliable
        [DllImport("binkw64", EntryPoint = "BinkOpenWithOptions")]
        public static extern IntPtr BinkOpenWithOptions([MarshalAs(UnmanagedType.LPStr)] string name, ref BINK_OPEN_OPTIONS boo, UInt32 flags);
        
        //Decompress a frame
        [DllImport("binkw64", EntryPoint = "BinkDoFrame", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 BinkDoFrame(IntPtr bnk);
        
        //Do a piece of a frame - "which" is one or more of the flags BINKDOFRAMESTART, BINKBOFRAMEEND, BINKDOFRAMEHALF1, BINKDOFRAMEHALF2
        [DllImport("binkw64", EntryPoint = "BinkDoFramePlane", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern Int32 BinkDoFramePlane(IntPtr bnk, uint which_planes);

        //Advance to the next frame, skipping any frame data
        [DllImport("binkw64", EntryPoint = "BinkNextFrame", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern void BinkNextFrame(IntPtr bnk);

        //Wait until it's time to show a frame
        [DllImport("binkw64", EntryPoint = "BinkWait", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)] 
        public static extern Int32 BinkWait(IntPtr bnk);

        //Close Bink file
        [DllImport("binkw64", EntryPoint = "BinkClose", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern void BinkClose(IntPtr bnk);

        //Pause or un-pause file playback - can be called any time after BinkOpen
        [DllImport("binkw64", EntryPoint = "BinkPause", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern Int32 BinkPause(IntPtr bnk, Int32 pause);

        //Copy decompressed data to your own buffer, scaling and converting the Bink SURFACE as requested
        [DllImport("binkw64", EntryPoint = "BinkCopyToBuffer", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern Int32 BinkCopyToBuffer(IntPtr bnk, IntPtr dest, Int32 destpitch, UInt32 destheight, UInt32 destx, UInt32 desty, UInt32 flags);

        //Copy decompressed data to your own buffer, scaling and converting the Bink SURFACE as requested, cropping to the requested rectangle
        [DllImport("binkw64", EntryPoint = "BinkCopyToBufferRect", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern Int32 BinkCopyToBufferRect(IntPtr bnk, IntPtr dest, Int32 destpitch, UInt32 destheight, UInt32 destx, UInt32 desty, 
                                             UInt32 srcx, UInt32 srcy, UInt32 srcw, UInt32 srch, UInt32 flags);

        //Find out what parts of the frame have changed fron the last one (frame 0 is the first frame)
        [DllImport("binkw64", EntryPoint = "BinkGetRects", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern Int32 BinkGetRects(IntPtr bnk, UInt32 flags);

        //Jump to another frame, "flags" can be BINKGOTOQUICK (fast, sloppy jump) 
        [DllImport("binkw64", EntryPoint = "BinkGoto", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern void BinkGoto(IntPtr bnk, UInt32 frame, Int32 flags);

        //Gets the frame number of the closest keyframe to thisframe
        [DllImport("binkw64", EntryPoint = "BinkGetKeyFrame", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern UInt32 BinkGetKeyFrame(IntPtr bnk, UInt32 frame, Int32 flags);

        //Free any outstanding global Bink memory (use if you can't close all bink handles)
        [DllImport("binkw64", EntryPoint = "BinkFreeGlobals", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern void BinkFreeGlobals();

        //Set video on/off during play back, i.e., the frame gets decoded, but not displayed
        [DllImport("binkw64", EntryPoint = "BinkSetVideoOnOff", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern Int32 BinkSetVideoOnOff(IntPtr bnk, Int32 onoff);

        //Set sound on/off during play back, i.e., the sound gets decoded, but not played
        [DllImport("binkw64", EntryPoint = "BinkSetSoundOnOff", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern Int32 BinkSetSoundOnOff(IntPtr bnk, Int32 onoff);

        //Sets the volume for this track (0-32768)
        [DllImport("binkw64", EntryPoint = "BinkSetVolume", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern void BinkSetVolume(IntPtr bnk, UInt32 trackid, Int32 volume);

        //Sets the pan for this track (-32768=left, 0=centered, 32767=right)
        [DllImport("binkw64", EntryPoint = "BinkSetPan", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern void BinkSetPan(IntPtr bnk, UInt32 trackid, Int32 pan);

        //Increments the async threads' progress and services the I/O
        [DllImport("binkw64", EntryPoint = "BinkService")]
        public static extern void BinkService(IntPtr bink);

        //Check if we should skip a frame in the background based on the timing of the songs
        [DllImport("binkw64", EntryPoint = "BinkShouldSkip", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern Int32 BinkShouldSkip(IntPtr bink);

        //Suspend or resume all background IO for a Bink - use polling as the control can take multiple frames to complete - returns the last request
        [DllImport("binkw64", EntryPoint = "BinkControlBackgroundIO", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern Int32 BinkControlBackgroundIO(IntPtr bink, UInt32 control);

        //Tell Bink whether the video will loop
        [DllImport("binkw64", EntryPoint = "BinkSetWillLoop")]
        public static extern void BinkSetWillLoop(IntPtr bink, Int32 onoff);

        //Byte swaps the pixels in an array for Xenon
        [DllImport("binkw64", EntryPoint = "BinkFlipEndian32")]
        public static extern void BinkFlipEndian32(byte[] buffer, UInt32 bytes);

        //====================================
        // Bink track custom decoder calls
        //====================================


        //Open a custom track of a Bink we need to decompress

        [DllImport("binkw64", EntryPoint = "BinkOpenTrack")]
        public static extern IntPtr BinkOpenTrack(IntPtr bnk, UInt32 trackindex);

        //Closes the custom decoder for this track
        [DllImport("binkw64", EntryPoint = "BinkCloseTrack")]
        public static extern void BinkCloseTrack(IntPtr bnkt);

        //Gets the decompressed data for a custom track (dest must be at least BinkGetTrackMaxSize big), the amount copied to the buffer is returned
        [DllImport("binkw64", EntryPoint = "BinkGetTrackData")]
        public static extern UInt32 BinkGetTrackData(IntPtr bnkt, byte[] dest);


        //Get the type of a specific track - this assumes you already have bink open and know what track index you want to test and returns NULL (aka 0) if the track is not a "utf8" track.
        [DllImport("binkw64", EntryPoint = "BinkGetTrackType")]
        public static extern UInt32 BinkGetTrackType(IntPtr bnk, UInt32 trackindex);

        //Get the size of the buffer you would need to call BinkGetTrackData for this track - NULL (aka 0) if the track is invalid.  
        [DllImport("binkw64", EntryPoint = "BinkGetTrackMaxSize")]
        public static extern UInt32 BinkGetTrackMaxSize(IntPtr bnk, UInt32 trackindex);

        //Get the identifier for this track - 0 if there is none, unknown length - will not fail if the buffer is too small
        [DllImport("binkw64", EntryPoint = "BinkGetTrackID")]
        public static extern UInt32 BinkGetTrackID(IntPtr bnk, UInt32 trackindex);

        //Get the summary information
        [DllImport("binkw64", EntryPoint = "BinkGetSummary", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern void BinkGetSummary(IntPtr bnk, ref BINKSUMMARY sum);

        //Get realtime information while playing Bink 
        [DllImport("binkw64", EntryPoint = "BinkGetRealtime", ExactSpelling = true, CallingConvention=CallingConvention.StdCall)]
        public static extern void BinkGetRealtime(IntPtr bnk, ref BINKREALTIME run, UInt32 frames);

        //Sets the start file offset used with BinkOpen later - this will ensure that all file IO is offset from this position
        [DllImport("binkw64", EntryPoint = "BinkSetFileOffset")]
        public static extern void BinkSetFileOffset(UInt64 offset);

        //Specifies what tracks to play, total_tracks indicates the number of track indexes included in tracks.  This is NOT a mute! 
        [DllImport("binkw64", EntryPoint = "BinkSetSoundTrack")]
        public static extern void BinkSetSoundTrack(UInt32 total_tracks, UInt32[] tracks);

        //Set the default callback functions for opening a file (used when the USERDATA option is enabled)
        [DllImport("binkw64", EntryPoint = "BinkSetIO")]
        public static extern void BinkSetIO(BINKIOOPEN io);

        //Set the frame rate of the display hardware - this is static state changed by Bink- call before all BinkOpens
        [DllImport("binkw64", EntryPoint = "BinkSetFrameRate")]
        public static extern void BinkSetFrameRate(uint forcerate, uint forceratediv);

        //Set Simulation mode - 0 means no simulation, non-0 means try to keep lag to that level - call before all BinkOpens
        [DllImport("binkw64", EntryPoint = "BinkSetSimulate")]
        public static extern void BinkSetSimulate(uint sim);

        //Sets the MINIMUM I/O size. 64K is the default.  You can use values from 8K to 16.7M if you like.
        [DllImport("binkw64", EntryPoint = "BinkSetIOSize")]
        public static extern void BinkSetIOSize(uint iosize);

        //This will modify the sound system - open used during BinkOpen calls
        [DllImport("binkw64", EntryPoint = "BinkSetSoundSystem")]
        public static extern Int32 BinkSetSoundSystem(BINKSNDSYSOPEN open, UIntPtr param);

        //This controls use of various CPU features+instruction sets on all platforms - value in "use" to require their use, value in "don't" to prevent their use
        [DllImport("binkw64", EntryPoint = "BinkControlPlatformFeatures")]
        public static extern Int32 BinkControlPlatformFeatures(Int32 use, Int32 dont_use);


        //================================
        //Setup for platform-specific call
        //================================


        //Open the direct sound device on the passed direct sound object - this method is NOT thread safe depending on how DirectSound is used in your program - do not ever call UNLESS you are using a single-threaded system and only open BINK on one thread
        [DllImport("binkw64", EntryPoint = "BinkOpenDirectSound")]
        public static extern BINKSNDOPEN BinkOpenDirectSound(UIntPtr param);

        //Open a Wave Out device on the WIN32 platform (call with "parm" being audio buffer time in milliseconds, or 0)
        [DllImport("binkw64", EntryPoint = "BinkOpenWaveOut")]
        public static extern BINKSNDOPEN BinkOpenWaveOut(UIntPtr param);

        //Open the Apple CoreAudio audio output device on OSX
        [DllImport("binkw64", EntryPoint = "BinkOpenRADSS")]
        public static extern BINKSNDOPEN BinkOpenRADSS(UIntPtr param);

        //Open the OpenAL audio output device on OSX
        [DllImport("binkw64", EntryPoint = "Bink_OpenRADSS")]
        public static extern BINKSNDOPEN Bink_OpenRADSS(UIntPtr param);

        //(Optional) use the built-in Telemetry library, or the library of your choice, to generate traces for Telemetry
        [DllImport("binkw64", EntryPoint = "BinkUseTelemetry")]
        public static extern void BinkUseTelemetry(byte[] context);

        [DllImport("binkw64", EntryPoint = "BinkUseTmLite")]
        public static extern void BinkUseTmLite(byte[] context);


        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct BINK_OPEN_OPTIONS
        {
            public UInt64 FileOffset;
            public Int32 ForceRate;
            public Int32 ForceRateDiv;
            public Int32 IOBufferSize;
            public Int32 Simulate;
            public UInt32 TotTracks;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            int[] TrackNums;
            BINKIOOPEN UserOpen;
        }
    }
}
