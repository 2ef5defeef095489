
/*
 * Record-audio event ids, audio item play states and the reasons a recording stops, each set
 * explicitly from 0 with no gaps; the stop reasons run 0 to 3.
 */
namespace RecordAudio
{
    public enum RecordAudioEventID
    {
        ERecordAudioItemStateChange = 0,       //RecordAudioItem状态改变
        Event_RecordAudioFFT = 1,              //更新AudioSource的FFT谱数据
        Event_RecordAudioCountDown = 2         //录音倒计时
    }

    public enum EAudioItemStatus
    {
        ENormal = 0,
        EPlaying = 1,
        EPlayLooping = 2,
        ETransing = 3
    }
    public enum EAudioRecordStop
    {
        EMinRecordStop = 0,     //由于不到1秒，终止录音事件
        EMaxRecordStop = 1,     //由于到10秒，终止录音事件

        ENormalRecordStop = 2,  //由于不到1秒，主动松开按钮
        ECancelRecordStop = 3   //由于不到1秒，主动滑出闲置区域
    }
}
