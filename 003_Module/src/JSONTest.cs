/*
 * Parses a fixed JSON sample in Start and copies the fields of Result.Value into the public type,
 * position, size and color, then logs them. Awake must run first so that the string is set.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public class JSONTest : MonoBehaviour
{

    private string jsonstring;
    public int mType = -1;
    public Vector2 mPos = Vector2.one * 0.5f;
    public Vector2 mSize = Vector2.one * 0.05f;
    public Color mColor = Color.red;


    private void Awake()
    {
        jsonstring = "{\"Code\":\"2\",\"Result\":{\"Value\":{\"x\":0,\"g\":0,\"t\":255,\"y\":0,\"h\":0,\"r\":1,\"a\":0,\"w\":0,\"b\":0},\"ErrorCode\":\"0\",\"ErrorDesc\":\"\",\"Key\":\"100663303\"}}";

    }

    void Start()
    {
        JToken root = JToken.Parse(jsonstring);

        JToken value = root["Result"]["Value"];
        // The field "t" is read as uint and then cast to int.
        mType = (int)value["t"].ToObject<uint>();
        mPos.x = value["x"].ToObject<float>();
        mPos.y = value["y"].ToObject<float>();
        // The fields "w" and "h" fill the size, and "x" and "y" fill the position.
        mSize.x = value["w"].ToObject<float>();
        mSize.y = value["h"].ToObject<float>();
        // The color channels are read as whole numbers into float fields, so a 1 becomes a full
        // channel and anything above 1 lies beyond the usual 0–1 range.
        mColor.r = value["r"].ToObject<uint>();
        mColor.g = value["g"].ToObject<uint>();
        mColor.b = value["b"].ToObject<uint>();
        mColor.a = value["a"].ToObject<uint>();

        Debug.LogWarning(mPos);
        Debug.LogWarning(mSize);
        Debug.LogWarning(mColor);
    }

    void Update()
    {

    }
}
