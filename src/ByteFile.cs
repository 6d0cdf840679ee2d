/*
 * Writes and reads a binary file laid out as a 4-byte length, a serialized FileHeader, then an
 * optional header block and an optional content block. SeriliazeToFile records both block sizes in
 * the FileHeader and writes the parts in that order. ReadFile reads them back in the same order,
 * checks each length against the bytes left in the stream before allocating, and reports the
 * outcome through its callback instead of a return value.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using UnityEngine;

[Serializable]
public class ByteFile
{
    [Serializable]
    public class FileHeader
    {
        public int type;
        public int version;
        public int headerSize;
        public int contentSize;
    }

    public enum ReadResult
    {
        Success,
        FileNotExist,
        FileTypeNotSupported
    }

    public struct FileContent
    {
        public FileHeader fileHeader;
        public byte[] headerData;
        public byte[] contentData;
    }

    public static void SeriliazeToFile(string fullFilePath, int type, int version, byte[] header, byte[] content)
    {
        // Null and empty blocks are treated alike: both record size 0 and write no bytes.
        bool writeHeader = header != null && header.Length > 0;
        bool writeContent = content != null && content.Length > 0;

        FileHeader fileHeader = new FileHeader()
        {
            type = type,
            version = version,
            headerSize = writeHeader ? header.Length : 0,
            contentSize = writeContent ? content.Length : 0
        };

        byte[] fileHeaderData = ByteSeriliazer.Seriliaze(fileHeader);
        // The prefix is the length of the serialized FileHeader itself, in the platform's byte
        // order, so ReadFile knows how many bytes to hand to deserialization.
        byte[] fileHeaderSize = BitConverter.GetBytes(fileHeaderData.Length);

        using FileStream fs = new FileStream(fullFilePath, FileMode.Create, FileAccess.Write, FileShare.None);

        // ReadFile expects exactly this sequence, with no markers between the parts.
        AppendFile(fs, fileHeaderSize);
        AppendFile(fs, fileHeaderData); // file header.

        if (writeHeader)
            AppendFile(fs, header);

        if (writeContent)
            AppendFile(fs, content);

        fs.Close();
    }

    static void AppendFile(FileStream fs, byte[] bytes)
    {
        fs.Write(bytes, 0, bytes.Length);
    }

    static void ResultMessage(string text, Action<string> callback)
    {
        if (callback != null)
            callback(text);
    }

    public static void ReadFile(string fullFilePath, bool readHeaderData, bool readContentData, Action<ReadResult, FileHeader, byte[], byte[]> resultCallback)
    {
        if (!File.Exists(fullFilePath))
        {
            resultCallback(ReadResult.FileNotExist, null, null, null);
            return;
        }

        FileStream fs = new FileStream(fullFilePath, FileMode.Open, FileAccess.Read, FileShare.None);

        byte[] fileHeaderSizeData = new byte[4];
        // This is the 4-byte prefix written by SeriliazeToFile.
        fs.Read(fileHeaderSizeData, 0, 4);

        int fileHeaderSize = BitConverter.ToInt32(fileHeaderSizeData, 0);

        // Rejects a prefix that is zero or negative, above 200, or longer than what remains. For
        // example, a 10-byte file whose first 4 bytes decode to 50 fails here.
        if (fileHeaderSize <= 0 || fileHeaderSize > 200 || fileHeaderSize > fs.Length - fs.Position)
        {
            fs.Close();
            resultCallback(ReadResult.FileTypeNotSupported, null, null, null);
            return;
        }

        byte[] fileHeaderData = new byte[fileHeaderSize];
        fs.Read(fileHeaderData, 0, fileHeaderSize);

        FileHeader fileHeader = ByteSeriliazer.Deseriliaze<FileHeader>(fileHeaderData);

        if (fileHeader == null)
        {
            fs.Close();
            resultCallback(ReadResult.FileTypeNotSupported, null, null, null);
            return;
        }

        long remaining = fs.Length - fs.Position;

        // The sum is taken as long so two large sizes cannot overflow int. With headerSize 30,
        // contentSize 100 and 120 bytes remaining, the file is rejected.
        if (fileHeader.headerSize < 0 || fileHeader.contentSize < 0 ||
            (long)fileHeader.headerSize + fileHeader.contentSize > remaining)
        {
            fs.Close();
            resultCallback(ReadResult.FileTypeNotSupported, null, null, null);
            return;
        }

        // The caller only wants the FileHeader, so no payload bytes are read.
        if (!readHeaderData && !readContentData)
        {
            fs.Close();
            resultCallback(ReadResult.Success, fileHeader, null, null);
            return;
        }

        byte[] headerData = null;
        byte[] contentData = null;

        if (readHeaderData && fileHeader.headerSize > 0)
        {
            headerData = new byte[fileHeader.headerSize];
            fs.Read(headerData, 0, fileHeader.headerSize);
        }

        // A block of size 0 leaves its array null in the callback.
        if (readContentData && fileHeader.contentSize > 0)
        {
            contentData = new byte[fileHeader.contentSize];
            fs.Read(contentData, 0, fileHeader.contentSize);
        }

        fs.Close();
        resultCallback(ReadResult.Success, fileHeader, headerData, contentData);
    }
}
