/*
 * Helpers for a checksummed datagram format plus hex, text-encoding and JSON conversions.
 * getDataFrame builds a frame as the head bytes, order bytes, payload parts, a one-byte checksum
 * and the tail bytes. validData compares three bytes at each end with the OrderConstants marker
 * strings and recomputes the checksum with getCrc over the same span, so the two must stay in
 * step.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using Zalvetia.Core.constants;
using Newtonsoft.Json;

namespace Zalvetia.Core.utils;

public static class MessageUtils
{
    /// <summary>
    /// 数据校验
    /// </summary>
    public static bool validData(byte[] dataGram)
    {
        var len = dataGram.Length;
        // Head and tail take 3 bytes each and the checksum 1 more, so a valid frame has at least 8
        // bytes, the command included.
        if (len <= 7)
        {
            return false;
        }

        var header = Convert.ToHexString(new[] { dataGram[0], dataGram[1], dataGram[2] });
        var tail = Convert.ToHexString(new[] { dataGram[len - 3], dataGram[len - 2], dataGram[len - 1] });

        if (!OrderConstants.DATA_GRAM_HEAD.Equals(header.ToUpper()) ||
            !OrderConstants.DATA_GRAM_TAIL.Equals(tail.ToUpper()))
        {
            return false;
        }

        // The command is the first byte after the 3-byte head.
        var cmd = dataGram[3] & 0xFF;
        // These commands are accepted once head and tail match, with no checksum test. The
        // error-message command is always rejected.
        if (cmd == OrderConstants.ORDER_02_RENAME_PLAY_LIST)
        {
            return true;
        }
        
        if (cmd == OrderConstants.ORDER_27_SET_CLOUD_DOMAIN)
        {
            return true;
        }

        if (cmd == OrderConstants.ORDER_25_ERROR_MESSAGE)
        {
            return false;
        }

        if (cmd == 0x11)
        {
            return true;
        }

        // Bytes summed: everything between head and checksum, that is total minus 7. A 10-byte
        // frame sums indexes 3 to 5, and its checksum sits at index 6 (length - 4).
        var dataLen = dataGram.Length - 7;
        if (cmd == OrderConstants.ORDER_3E_GET_COULD_WARM_COLOR)
        {
            // For this command one byte fewer is summed, which leaves out the byte just before the
            // checksum.
            dataLen = dataGram.Length - 8;
        }

        var checkNum = dataGram[dataGram.Length - 4];

        var crcBuffer = new byte[dataLen];

        Array.Copy(dataGram, 3, crcBuffer, 0, dataLen);
        var genCheckNum = getCrc(crcBuffer);
        return checkNum == genCheckNum;
    }

    public static string byteToHex(byte data)
    {
        return data.ToString("X02");
    }

    private static byte getCrc(byte[] data)
    {
        // Sum of all bytes kept to the low 7 bits, e.g. 0x40 + 0x50 = 0x90, giving 0x10.
        int checkNum = 0;
        foreach (var d in data)
        {
            checkNum += d;
        }

        return (byte)(0x7F & checkNum);
    }

    /// <summary>
    /// byte转数组
    /// </summary>
    public static string[] ToHexArray(byte[] byteArray)
    {
        // Each byte becomes two uppercase digits, e.g. {0x0A, 0xFF} gives ["0A", "FF"].
        return byteArray.Select(b => b.ToString("X2")).ToArray();
    }

    /// <summary>
    ///  byte 转字符
    /// </summary>
    public static string toHexString(byte[] data)
    {
        return Convert.ToHexString(data);
    }

    /// <summary>
    /// byte转字符
    /// </summary>
    public static string toString(string separator, byte[] data)
    {
        // Joins decimal values, not hex: {10, 255} with "," gives "[10,255]".
        return "[" + string.Join(separator, data) + "]";
    }

    /// <summary>
    /// 序列化
    /// </summary>
    public static string serializeObject(Object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }


    public static T deserializeObject<T>(string value)
    {
        return JsonConvert.DeserializeObject<T>(value);
    }

    /// <summary>
    /// 指定编码
    /// </summary>
    public static string decodString(string character, byte[] data)
    {
        // An unknown encoding name throws ArgumentException. On .NET Core, code pages beyond the
        // built-in encodings need a registered encoding provider.
        return System.Text.Encoding.GetEncoding(character).GetString(data);
    }

    /// <summary>
    /// 指定编码
    /// </summary>
    public static byte[] encodingString(string character, string data)
    {
        return System.Text.Encoding.GetEncoding(character).GetBytes(data);
    }

    public static byte[] getDataFrame(byte[] order, params byte[][] p)
    {
        var head = OrderConstants.DATA_GRAM_HEAD_ARR;
        var tail = OrderConstants.DATA_GRAM_TAIL_ARR;

        // Each Concat copies into a new array. The checksum then covers only the order and payload
        // bytes, the span that validData recomputes from index 3.
        var data = order;
        foreach (var buff in p)
        {
            data = data.Concat(buff).ToArray();
        }

        // Example: order {0x05} with payload {0x01, 0x02} sums to 0x08, giving head, 05 01 02 08,
        // tail.
        var checkNum = new[] { getCrc(data) };

        return head.Concat(data).Concat(checkNum).Concat(tail).ToArray();
    }

    public static byte[] getCustomData(byte[] dataFrame, int offset, int len)
    {
        var bBuff = new byte[len];
        // An offset plus length past the end of dataFrame makes Array.Copy throw
        // ArgumentException.
        Array.Copy(dataFrame, offset, bBuff, 0, len);
        return bBuff;
    }
    /// <summary>
    /// 2byte 转int
    /// </summary>
    public static int convertInt(byte h, byte l)
    {
        // Big-endian pair: h = 0x01 and l = 0x2C give 300.
        return ((h & 0xFF) << 8) | (l & 0xFF);
    }

    public static List<T>? convertToList<T>(string value)
    { 
        // The nullable return covers JSON input "null", which yields null.
        return JsonConvert.DeserializeObject<List<T>>(value);
    }
}
