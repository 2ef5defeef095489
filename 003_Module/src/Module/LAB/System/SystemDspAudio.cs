/*
 * Decodes length-prefixed Opus audio received with the PlayCustomAudio event, plays it, and
 * reports playback progress as a percentage. PlayAudio hands the bytes to a new worker thread.
 * That thread splits them into packets, decodes each packet into a mono PCM frame of mFrameSize
 * samples and joins the frames into one float buffer. It then dispatches clip creation and
 * playback to the main thread. That dispatch sets AudioIsPlaying, after which update polls the lab
 * manager's AudioSource and sends the stored progress callback a value at most every half second
 * until it reaches 100. The decoder and the decoded-frame list are shared between decodes, and
 * Decodelock lets only one decode thread fill the list at a time.
 */
using System;
using System.Collections.Generic;
using Concentus.Structs;
using BRIREREL;
using BRIREREL.Foundations;
using RecordAudio;
using UnityEngine;
using Base.TOOL;
using COMMON;
using LOGIC;
using System.Threading;
using System.IO;
using UnityEngine.Events;

namespace Module.LAB.System
{
    public class SystemDspAudio:ISystem
    {
        /// <summary>
        /// At 48000 Hz, 960 samples make 20 ms of audio. Each packet is decoded into exactly this
        /// many shorts, and the clip buffer is a whole multiple of it.
        /// </summary>
        public  static int mFrameSize = 960;
        public static int mSamplingRate = 48000;
        public static int mBitRate = 12000;
        private  bool mIsConnection;
        private float LastUpdateProgressTime;
        /// <summary>
        /// This is set on the main thread once the clip starts and cleared when progress reaches
        /// 100. It gates the polling in update.
        /// </summary>
        private bool AudioIsPlaying;
        /// <summary>
        /// This comes from the third argument of PlayCustomAudio and receives integer percentages.
        /// </summary>
        private Action<int> ProgressCallback;
        /// <summary>
        /// The handlers registered here must be the same delegates that stop unregisters.
        /// </summary>
        public void start()
        {
            COMMON.EventMachine.Register(LABEventID.PlayCustomAudio,PlayAudio);
            COMMON.EventMachine.Register(LABEventID.StopCustomAudio,StopCustomAudo);
        }

        public void update()
        {
            if (AudioIsPlaying.Equals(true))
            {
                UpdateAudioPlayProgress();
            }
        }

        public void stop()
        {
            COMMON.EventMachine.Unregister(LABEventID.PlayCustomAudio,PlayAudio);
            COMMON.EventMachine.Unregister(LABEventID.StopCustomAudio,StopCustomAudo);
        }

        void UpdateAudioPlayProgress()
        {
            AudioSource mAudioSource = BRIREREL.Foundations.Singleton<COMMON.BRIRERELLabManager>.Instance.GetAudioSource();
            if (mAudioSource != null && mAudioSource.clip != null)
            {
                float k_time = mAudioSource.time;
                float k_length = mAudioSource.clip.length;
                int percent = 0;
                if (k_time >= 0 && k_length > 0)
                {
                    // For example, at time 1.5 s of a 3 s clip the value is 150 / 3 = 50. The int
                    // cast truncates fractions.
                    percent = (int) ((k_time * 100) / k_length);
                }
                
                // Reports are throttled to one per 0.5 s of real time, but a reading at or above
                // 100 is reported at once.
                if (Time.realtimeSinceStartup - LastUpdateProgressTime  >= 0.5f ||  percent >= 100)
                {
                    LastUpdateProgressTime = Time.realtimeSinceStartup;
                    // A stopped source counts as finished whatever its position, so stopping also
                    // produces the final 100 report.
                    if (!mAudioSource.isPlaying)
                    {
                        percent = 100;
                    }
                    ProgressCallback?.Invoke(percent);
                    Debug.Log("UpdateAudioPlayProgress------>:"+percent);
                    // Clearing the flag ends polling in update, so 100 is reported only once per
                    // clip.
                    if (percent >= 100)
                    {
                        AudioIsPlaying = false;
                    }
                }
            }
        }

        void StopCustomAudo(params object[] args)
        {
            BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.StopAudio();
        }

        /// <summary>
        /// The arguments are a format tag in [0] (only "opus" is handled; other tags do nothing),
        /// raw bytes in [1] and a progress callback in [2].
        /// </summary>
        void PlayAudio(params object[] args)
        {
            if (((string) args[0]).Equals("opus"))
            {
                
                StartDecode((byte[]) args[1]);
                // The callback is assigned after the thread starts. Progress is read only in
                // update once the main-thread dispatch has set AudioIsPlaying.
                ProgressCallback = (Action<int>) args[2];
            }
        }
        OpusDecoder mOpusDecoder = null;
        List<short[]> DecodeAudioList;
        /// <summary>
        /// This runs on the decode thread under Decodelock. It creates one mono decoder at
        /// mSamplingRate the first time and reuses it for every later packet and file. Each call
        /// appends one new buffer of mFrameSize shorts.
        /// </summary>
        void DecodeOnFrame(byte[] compressedPacket, int lenght)
        {
            if (null == mOpusDecoder)
            {
                //初始化解码器
                mOpusDecoder = new OpusDecoder(mSamplingRate, 1);
            }
            short[] pcm = new short[mFrameSize];
            mOpusDecoder.Decode(compressedPacket, 0, lenght, pcm, 0, mFrameSize);
            DecodeAudioList.Add(pcm);
        }

        /// <summary>
        /// ParameterizedThreadStart takes a single object, so the bytes and the loop flag travel in
        /// this wrapper.
        /// </summary>
        class DecodeParam
        {
            public byte[] filedata;
            public bool mode;
            public DecodeParam(byte[] pFiledata, bool isLoop)
            {
                filedata = pFiledata;
                mode = isLoop;
            }

        }
        //StartDecode
        void StartDecode(byte[] filedata, bool isLoop = false)
        {
            Debug.Log("StartDecode");
            if (DecodeAudioList == null)
            {
                DecodeAudioList = new List<short[]>();
            }
            Thread threadPlay = new Thread(StartDecodeThread);
            threadPlay.Start(new DecodeParam(filedata, isLoop));
        }
        //将Byte数组转换为Short
        private static short BytesToShort(byte[] arr)
        {
            int s = 0;
            for (int i = 0; i < arr.Length; i++)
            {
                s |= arr[i] << 8 * i;
            }
            return (short)s;
        }
        object Decodelock = new object();
        void StartDecodeThread(object oroccess)
        {
            
            DecodeParam param = oroccess as DecodeParam;
            lock (Decodelock)
            {
                // Clearing under the lock discards the frames of the previous decode before new
                // ones are added.
                DecodeAudioList.Clear();
                List<byte[]> frameTempDataList = new List<byte[]>();
                if (param.filedata != null)
                {
                    byte[] data;
                    data = param.filedata;
                    byte[] ftemp = new byte[2];
                    int index = 0;
                    if (data != null)
                    {
                        // Each packet is a 2-byte little-endian length followed by that many
                        // bytes. For example, 03 00 a b c 02 00 d e yields [a b c] and [d e]. A
                        // final packet whose length runs past the end of the data is dropped by
                        // the break.
                        while (index < data.Length - 2)
                        {
                            Array.Copy(data, index, ftemp, 0, 2);
                            index = index + 2;
                            int len = BytesToShort(ftemp);
                            if (index + len > data.Length)
                            {
                                break;
                            }
                            byte[] tempdata = new byte[len];
                            Array.Copy(data, index, tempdata, 0, len);
                            index = index + len;
                            frameTempDataList.Add(tempdata);
                        }
                    }
                }
                foreach (var one in frameTempDataList)
                {
                    DecodeOnFrame(one, one.Length);
                }

                float[] clipdata;
                // With no decoded frames nothing is played, AudioIsPlaying stays false and no
                // progress is ever reported.
                if (DecodeAudioList.Count <= 0)
                {
                    MonoSingleton<BRIRERELThreading>.Instance.DispatchOnMainThread(() =>
                    {

                    });
                    return;
                }
                
                // For example, 150 packets give 150 * 960 = 144000 floats, which is 3 s at 48 kHz.
                clipdata = new float[mFrameSize * DecodeAudioList.Count];
                     
                 float[] temp = new float[mFrameSize];
                 for (int i = 0; i < DecodeAudioList.Count; i++)
                 {
                     // The same temp buffer is reused for every frame. It is copied into its slot
                     // before the next conversion overwrites it.
                     RecordAudioComponent.ShortArrayToFloatArray(DecodeAudioList[i], (uint)DecodeAudioList[i].Length, ref temp);
                     Array.Copy(temp, 0, clipdata, i * mFrameSize, mFrameSize);
                 }
                 // Creating the clip and starting playback are handed to the main thread. The
                 // lambda captures clipdata.
                 MonoSingleton<BRIRERELThreading>.Instance.DispatchOnMainThread(() =>
                 {
                     // This creates a non-streamed mono clip at mSamplingRate whose sample count
                     // equals the buffer length.
                     AudioClip clip  = AudioClip.Create("temp", clipdata.Length, 1, mSamplingRate, false);
                     clip.SetData(clipdata,0);
                     BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.PlayAudio(clip);
                     AudioIsPlaying = true;
                 });
            }
        }
    }
}
