/*
 * Captures microphone audio frame by frame and converts it to 16-bit PCM at a fixed output rate,
 * resampling when the device has to run at another rate. Each frame is Opus-encoded into a
 * length-prefixed file, and a magnitude spectrum of the latest frame is published for display.
 * Init sizes the buffers and must run before StartRecord, which picks a device and rate, then
 * starts the clip, a time-limit coroutine and the temp file. Update then drains each whole frame
 * the microphone has written since mLastIndex. StopRecord closes the file, then renames it to
 * carry the length in seconds or deletes it, and raises a stop event.
 */
using BRIREREL;
using COMMON;
using DSPLib;
using System;
using System.IO;
using UnityEngine;
using Concentus.Structs;
using Concentus.Enums;
using System.Collections;
using Concentus.Common;
using BRIREREL.Foundations;

namespace RecordAudio
{
    public class RecordAudioComponent : MonoBehaviour
    {
        /// <summary>
        /// Output and encoder rate; mRecordSamplingRate is the rate the microphone actually runs
        /// at, chosen by StartRecord and possibly different.
        /// </summary>
        private int mSamplingRate = 48000;
        private int mRecordSamplingRate = 48000;
        /// <summary>
        /// Samples per encoded frame at the output rate; 960 at 48000 Hz is 20 ms, a frame length
        /// Opus accepts.
        /// </summary>
        private int mFrameSize = 960;
        private int mMaxRecordTime = 30;
        private int mBitRate = 12000;
        /// <summary>
        /// CaculateFFT copies mFrameSize samples into a buffer of this length, so mFrameSize must
        /// not exceed it.
        /// </summary>
        private uint mFFTLenght = 1024;
        private string mMicphoneName = null;
        /// <summary>
        /// The current frame at the output rate: as floats for the spectrum and as PCM16 for the
        /// encoder, both mFrameSize long after Init.
        /// </summary>
        private float[] mFrameRecord = null;
        private short[] mShortFrameRecord = null;
        /// <summary>
        /// One frame at the microphone rate; when both rates match it is the same array as
        /// mFrameRecord, so reading the clip fills the float frame directly.
        /// </summary>
        private float[] mMicrophoneFrameData = null;
        private int mMicrophoneFrameSize = 0;
        /// <summary>
        /// Absolute count of microphone samples consumed; it keeps rising past the clip length and
        /// the read offset is taken modulo the clip's sample count.
        /// </summary>
        private int mLastIndex = 0;
        private FFT mFFT = null;
        private AudioClip mClip = null;
        private Coroutine mCheckRecordMaxLimit = null;
        /// <summary>
        /// All zeros, sent on stop to flatten the spectrum display.
        /// </summary>
        private float[] mResetRecord = new float[512];
        private bool mStartRecord = false;
        private float mStartRecordTime = 0;
        private bool mInitMicphoneTest = false;
        private string mRecordFilePath = "";
        private FileStream mFileStream = null;
        private OpusEncoder mOpusEncoder = null;
        private byte[] outputBuffer;
        private SpeexResampler mSpeexResamlpler = null;
        private short[] ResamlplerBuffer = null;
        private short[] InSablplerBuffer = null;

        /// <summary>
        /// Must run before StartRecord: the frame buffers are null until then, and GetRecordData
        /// returns without reading while they are.
        /// </summary>
        public void Init(int pSamplingRate, int pBitRate,int pFrameSize,int pMaxRecordTime)
        {
            mSamplingRate = pSamplingRate;
            mBitRate = pBitRate;
            mFrameSize = pFrameSize;
            mMaxRecordTime = pMaxRecordTime;
            mFrameRecord = new float[mFrameSize];
            mShortFrameRecord = new short[mFrameSize];

            InitFFT();
        }

        // Update is called once per frame
        void Update()
        {
            this.GetRecordData();
        }

        /// <summary>
        /// On OSX the microphone is left running between recordings, because StopRecord does not
        /// end it there, so it is ended here instead.
        /// </summary>
        private void OnDisable()
        {
            if (Application.platform == RuntimePlatform.OSXPlayer && Microphone.IsRecording(mMicphoneName))
            {
                Microphone.End(mMicphoneName);
            }
        }

        /// <summary>
        /// Reads whole frames from the clip, converts or resamples each into mShortFrameRecord and
        /// encodes it to the open file, then computes one spectrum.
        /// </summary>
        private void GetRecordData()
        {
            if (this.mStartRecord && this.mClip != null)
            {
                if (Microphone.IsRecording(mMicphoneName))
                {
                    int nTempIndex = Microphone.GetPosition(mMicphoneName);
                    // The looping clip's position wraps to 0; it is carried on past the clip's
                    // end, so mLastIndex keeps counting up through a wrap.
                    nTempIndex += mLastIndex - mLastIndex % mClip.samples;
                    // A position behind the last read means another wrap; e.g. clip of 100
                    // samples, mLastIndex 195, position 10: 10 + 100 = 110 < 195, so 210 is used.
                    if (nTempIndex < mLastIndex)
                    {
                        nTempIndex += mClip.samples;
                    }
                    // Samples short of a whole frame stay unread until a later call.
                    if ((nTempIndex - mLastIndex) >= mMicrophoneFrameSize)
                    {
                        while ((nTempIndex - mLastIndex) >= mMicrophoneFrameSize)
                        {
                            if(mShortFrameRecord == null || mFrameRecord == null || mMicrophoneFrameData == null)
                            {
                                return;
                            }
                            // Reads mMicrophoneFrameSize samples starting at the clip-relative
                            // offset of the next unread sample.
                            mClip.GetData(mMicrophoneFrameData, mLastIndex % mClip.samples);
                            mLastIndex += mMicrophoneFrameSize;

                            if (mSamplingRate != mRecordSamplingRate)
                            {
                                ResamlplerOneFrame(mMicrophoneFrameData);
                            }
                            else
                            {
                                // The clip data already sits in mFrameRecord through the shared
                                // array, so only the PCM16 conversion is needed.
                                FloatArrayToShortArray(mFrameRecord, (uint)mFrameRecord.Length, ref mShortFrameRecord);
                            }
                            if (mFileStream != null)
                            {
                                EncordOneFrame(mShortFrameRecord, 0, mFileStream);
                            }
                        }
                        // Runs once per call after the loop, so only the most recent frame is
                        // analysed.
                        this.CaculateFFT();
                    }
                }
            }
        }

        /// <summary>
        /// new FFT 功能对象
        /// </summary>
        private void InitFFT()
        {
            this.mFFT = new FFT();
            this.mFFT.Initialize(this.mFFTLenght, 0u);
        }
        /// <summary>
        /// Zero-pads the float frame to mFFTLenght, applies a Hanning window of that length and
        /// sends the transform's magnitudes with the FFT event.
        /// </summary>
        private void CaculateFFT()
        {
            double[] fftdata = new double[this.mFFTLenght];
            // With 960 samples and length 1024, the last 64 entries stay zero.
            Array.Copy(this.mFrameRecord, 0, fftdata, 0, this.mFrameSize);
            double[] window = DSP.Window.Coefficients(DSP.Window.Type.Hanning, this.mFFTLenght);
            double[] windowed = DSP.Math.Multiply(fftdata, window);
            float[] result = DSP.ConvertComplex.ToMagnitude_F(this.mFFT.Execute(windowed));
            EventMachine.SendEvent(RecordAudioEventID.Event_RecordAudioFFT, result);
        }

        /// <summary>
        /// 协程实时监测录制时间，超过设定值自动停止
        /// </summary>
        /// <returns></returns>
        IEnumerator IStartRecordIsMaxLimit()
        {
            // The forced stop comes after this wait plus the nine one-second countdown steps
            // below.
            yield return new WaitForSeconds(mMaxRecordTime+1- RecordAudioPanel.mMaxMsgLength);
            // Sends 9 down to 1, one per second; no event carries 0, the stop follows the last
            // step.
            for (int countdownNum = 9; countdownNum > 0; countdownNum--)
            {
                EventMachine.SendEvent(RecordAudioEventID.Event_RecordAudioCountDown, countdownNum);
                yield return new WaitForSeconds(1f);
            }
            // The max-length stop kind makes StopRecord report the full mMaxRecordTime and keep
            // the file.
            StopRecord(EAudioRecordStop.EMaxRecordStop);
        }

        public bool StartRecord(bool bRecordFile)
        {
            // Without permission it asks for it and returns false, since bMic is false here; the
            // caller must try again after the user answers.
            bool bMic = BRIRERELControllerManager.Instance().GetNativeController().GetMicroPhoneEnabled();
            if (!bMic)
            {
                Debug.Log("没有麦克风权限");
                BRIRERELControllerManager.Instance().GetNativeController().RequestMicroPhonePermission();
                return bMic;
            }
            if (Microphone.devices.Length == 0)
            {
                Toast.MakeMessage(Languages.GetTextByKey("record_audio_no_device"), ToastSheme.Error);
                return false;
            }

            // Device selection runs only on the first call; the first listed device is chosen and
            // kept for later recordings.
            if (!mInitMicphoneTest)
            {
                mInitMicphoneTest = true;
                Debug.Log("麦克风数量:" + Microphone.devices.Length);
                int minFreq = 0;
                int maxFreq = 0;
                for (int i = 0; i < Microphone.devices.Length; i++)
                {
                    Microphone.GetDeviceCaps(Microphone.devices[i], out minFreq, out maxFreq);
                    Debug.Log("麦克风:" + Microphone.devices[i] + " 的能力:min:" + minFreq + " max:" + maxFreq);
                    if (mMicphoneName == null)
                    {
                        mMicphoneName = Microphone.devices[i];

                        // Clamps the wanted rate into the device range; e.g. caps 8000..44100 with
                        // 48000 wanted gives 44100. Caps of 0 and 0 reach the last branch and set
                        // 0, which the check below turns back into mSamplingRate.
                        if (mSamplingRate >= minFreq && mSamplingRate <= maxFreq)
                        {
                            mRecordSamplingRate = mSamplingRate;
                        }
                        else if (mSamplingRate < minFreq)
                        {
                            mRecordSamplingRate = minFreq;
                        }
                        else if (mSamplingRate > maxFreq)
                        {
                            mRecordSamplingRate = maxFreq;
                        }
                    }
                }
            }
            if(mRecordSamplingRate <= 0)
            {
                mRecordSamplingRate = mSamplingRate;
            }

            // The microphone frame is scaled so it resamples to one output frame; e.g. 44100 for
            // 960 at 48000: 960 × 0.91875 = 882 samples.
            if (mRecordSamplingRate != mSamplingRate)
            {
                float mMultiple = (float)mRecordSamplingRate / mSamplingRate;
                mMicrophoneFrameSize = (int)Mathf.CeilToInt(mFrameSize * mMultiple);
                mMicrophoneFrameData = new float[mMicrophoneFrameSize];
            }
            else
            {
                mMicrophoneFrameSize = mFrameSize;
                mMicrophoneFrameData = mFrameRecord;
            }

            

            // Reading restarts from the clip start unless OSX reuses a running clip below.
            mLastIndex = 0;

            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                mStartRecordTime = Time.realtimeSinceStartup;
                if (Microphone.IsRecording(mMicphoneName))
                {
                    // Reuses the looping clip kept alive from an earlier recording and starts
                    // reading at its current position; duration is then measured by wall clock.
                    mLastIndex = Microphone.GetPosition(mMicphoneName);
                }
                else
                {
                    this.mClip = Microphone.Start(mMicphoneName, true, (mMaxRecordTime + 1), mRecordSamplingRate);
                }
            }
            else
            {
                // Elsewhere each recording starts a new non-looping clip one second longer than
                // the limit.
                this.mClip = Microphone.Start(mMicphoneName, false, (mMaxRecordTime + 1), mRecordSamplingRate);
            }


            if (this.mClip == null)
            {
                Debug.Log("开始录音失败");
                return false;
            }

            mStartRecord = true;
            mCheckRecordMaxLimit = StartCoroutine(this.IStartRecordIsMaxLimit());
            EventMachine.SendEvent(CommonEventID.Event_StartRecordAudio, this.mClip);

            if (bRecordFile)
            {
                // Temp name is "<timestamp>_temp.opus" under the RecordAudio folder;
                // FileMode.Create overwrites a file of that name.
                mRecordFilePath = string.Format("{0}_{1}.opus", Common.DataPath + "RecordAudio/" + this.GetTimestamp(), "temp");
                mFileStream = new FileStream(mRecordFilePath, FileMode.Create);
            }

            return true;
        }

        public uint GetTimestamp()
        {
            return (uint)(BRIRERELHelper.TimeFrom1970InSeconds());
        }

        /// <summary>
        /// Stops capture, keeps or discards the file and raises Event_StopRecordAudio with the stop
        /// kind and the output path or "null". When not recording it only cancels the limit
        /// coroutine.
        /// </summary>
        public void StopRecord(EAudioRecordStop pAudioRecordStop = EAudioRecordStop.ENormalRecordStop)
        {
            if (mCheckRecordMaxLimit != null)
            {
                StopCoroutine(mCheckRecordMaxLimit);
                mCheckRecordMaxLimit = null;
            }

            if (!mStartRecord)
            {
                return;
            }
            mStartRecord = false;
            GetRecordData();
            // On OSX the microphone keeps running; only other platforms end it here.
            if (Application.platform != RuntimePlatform.OSXPlayer)
            {
                Microphone.End(mMicphoneName);
            }

            // Integer seconds; e.g. 100000 samples at 48000 Hz gives 2.
            int Length = mLastIndex / mRecordSamplingRate;
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                Length = (int)(Time.realtimeSinceStartup - mStartRecordTime);
            }

            // Fewer samples than ten frames counts as too short: 9600 for a 960 frame, 0.2 s at 48
            // kHz. Cancel and max stops keep their kind.
            if (pAudioRecordStop == EAudioRecordStop.ENormalRecordStop && mLastIndex < mFrameSize * 10)
            {
                pAudioRecordStop = EAudioRecordStop.EMinRecordStop;
            }

            // Keeps Length within 1..mMaxRecordTime; a max-length stop then forces mMaxRecordTime.
            if (Length < 1)
            {
                Length = 1;
            }
            else if (Length > mMaxRecordTime)
            {
                Length = mMaxRecordTime;
            }

            if (pAudioRecordStop == EAudioRecordStop.EMaxRecordStop)
            {
                Length = mMaxRecordTime;
            }

            // Closed before the file is renamed or deleted below.
            if (mFileStream != null)
            {
                mFileStream.Flush();
                mFileStream.Close();
                mFileStream = null;
            }

            // Only normal and max stops keep the audio; any other kind deletes the temp file.
            if (pAudioRecordStop == EAudioRecordStop.ENormalRecordStop || pAudioRecordStop == EAudioRecordStop.EMaxRecordStop)
            {
                // Final name "<timestamp>_<seconds>.opus"; RecordAudioItem reads the seconds back
                // from the part after '_'. The timestamp is taken again here, so it can differ
                // from the temp name's.
                string mOutRecordFilePath = string.Format("{0}_{1}.opus", Common.DataPath + "RecordAudio/" + this.GetTimestamp(), Length);
                // Without a temp file nothing is moved, yet the event still carries this path; an
                // existing file of the final name is replaced.
                if (File.Exists(mRecordFilePath))
                {
                    if (File.Exists(mOutRecordFilePath))
                    {
                        File.Delete(mOutRecordFilePath);
                    }
                    File.Move(mRecordFilePath, mOutRecordFilePath);
                }
                EventMachine.SendEvent(CommonEventID.Event_StopRecordAudio, pAudioRecordStop, mOutRecordFilePath);
            }
            else
            {
                if (File.Exists(mRecordFilePath))
                {
                    File.Delete(mRecordFilePath);
                }
                EventMachine.SendEvent(CommonEventID.Event_StopRecordAudio, pAudioRecordStop, "null");
            }
            EventMachine.SendEvent(RecordAudioEventID.Event_RecordAudioFFT, mResetRecord);
        }

        /// <summary>
        /// Lazily creates a mono Opus encoder at mSamplingRate and writes each packet as a two-byte
        /// little-endian length followed by its bytes.
        /// </summary>
        private void EncordOneFrame(short[] frameData, int offset, FileStream fileStream)
        {
            if (mOpusEncoder == null)
            {
                mOpusEncoder = new OpusEncoder(mSamplingRate, 1, OpusApplication.OPUS_APPLICATION_AUDIO);
                mOpusEncoder.Bitrate = mBitRate;
            }

            if (outputBuffer == null)
            {
                // A packet may use at most mFrameSize bytes; at 12000 bit/s a 20 ms frame averages
                // about 30 bytes.
                outputBuffer = new byte[this.mFrameSize];
            }
            int nbBytes = mOpusEncoder.Encode(frameData, offset, this.mFrameSize, outputBuffer, 0, outputBuffer.Length);
            // The length goes through FloatToByteArray; e.g. 30 is written as 0x1E 0x00.
            fileStream.Write(FloatToByteArray(nbBytes), 0, 2);
            fileStream.Write(outputBuffer, 0, nbBytes);
        }

        /// <summary>
        /// Converts one microphone-rate frame to PCM16, resamples it into mShortFrameRecord at the
        /// output rate and refreshes mFrameRecord from it for the spectrum.
        /// </summary>
        private void ResamlplerOneFrame(float[] inSamlplerData)
        {
            if(mSpeexResamlpler == null)
            {
                // Mono, device rate to output rate, quality 10; created once and keeps its state
                // across frames.
                mSpeexResamlpler = new SpeexResampler(1, mRecordSamplingRate, mSamplingRate, 10);
            }
            if (ResamlplerBuffer == null)
            {
                float mMultiple = (float)mSamplingRate / mRecordSamplingRate;
                // Sized from the first frame: 882 samples at 44100 to 48000 gives 960 + 2 = 962
                // slots.
                int length = (int)Mathf.CeilToInt(inSamlplerData.Length * mMultiple) + 2;
                ResamlplerBuffer = new short[length];
            }
            int inLength = inSamlplerData.Length;
            // outLength caps output at one frame; Process updates inLength and outLength to the
            // counts actually consumed and produced.
            int outLength = mFrameSize;
            FloatArrayToShortArray(inSamlplerData, (uint)inSamlplerData.Length, ref InSablplerBuffer);
            mSpeexResamlpler.Process(0, InSablplerBuffer, ref inLength, ResamlplerBuffer, ref outLength);
            // When fewer than mFrameSize samples come out, mShortFrameRecord keeps the previous
            // frame's contents.
            if (outLength >= mFrameSize)
            {
                Array.Copy(ResamlplerBuffer, mShortFrameRecord, mFrameSize);
            }
            ShortArrayToFloatArray(mShortFrameRecord, (uint)mShortFrameRecord.Length, ref mFrameRecord);
        }

        /// <summary>
        /// 将一个实数区间为[-1.0,1.0]的float类型数组数据转换为short类型的数组数据
        /// </summary>
        /// float数组的长度
        /// 转换结果存放的short数组
        /// short数组的有效长度
        private static int FloatArrayToShortArray(float[] floatArray, uint floatArray_length, ref short[] resultShortArray)
        {
            // Reallocates only when the length differs, so equal-sized frames reuse the same
            // buffer.
            if (resultShortArray == null || resultShortArray.Length != floatArray_length)
            {
                resultShortArray = new short[floatArray_length];
            }

            for (int i = 0; i < floatArray_length; i++)
            {
                // Scales by 32768; e.g. 0.5 becomes 16384 and -1.0 becomes -32768.
                resultShortArray[i] = (short)(floatArray[i] * 32768.0f);
            }
            return resultShortArray.Length;
        }

        /// <summary>
        /// 将数据格式转换为float类型
        /// </summary>
        /// short数组
        /// short数组的长度
        /// 转换结果存放的float数组
        /// float数组的有效长度
        public static int ShortArrayToFloatArray(short[] shortArray, uint shortArray_length, ref float[] resultFloatArray)
        {
            if (resultFloatArray == null || resultFloatArray.Length != shortArray_length)
            {
                resultFloatArray = new float[shortArray_length];
            }

            for (int i = 0; i < shortArray_length; i++)
            {
                // Inverse scaling: 16384 becomes 0.5 and -32768 becomes -1.0.
                float value = (float)(shortArray[i] / 32768.0f);
                resultFloatArray[i] = value;
            }
            return resultFloatArray.Length;
        }

        /// <summary>
        /// Truncates the value to an unsigned 16-bit integer and returns it low byte first; e.g.
        /// 300 gives 0x2C, 0x01.
        /// </summary>
        public static byte[] FloatToByteArray(float _float)
        {
            byte[] bs = new byte[2];
            ushort uBase = (ushort)_float;
            byte bHeight = (byte)(uBase >> 8);
            byte bLow = (byte)(uBase & 0xff);
            bs[0] = bLow;
            bs[1] = bHeight;
            return bs;
        }

        public static short BytesToShort(byte[] arr)
        {
            int value = 0;
            for (int i = 0; i < arr.Length; i++)
            {
                // Combines bytes low byte first, so { 0x2C, 0x01 } gives 300, reversing
                // FloatToByteArray for two bytes.
                value = value | (arr[i] << (8 * i));
            }
            return (short)value;
        }
    }

}
