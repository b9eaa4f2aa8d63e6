/*
 * Validates an upload before it is accepted. FileOK checks the name length, then a caller-supplied
 * byte count, then the extension together with the file's leading bytes, and returns the first
 * failing CheckFileResponse, or a passing one with empty error text. Each private check builds its
 * own response with a Danish user-facing message, so callers only read FileOK and ErrorText. The
 * content check looks the extension up in an allowed list and then compares the array's first
 * bytes to a fixed signature for that extension. The class holds no state, so one instance can
 * serve any number of calls.
 */
using System;
using System.Web;

public class CheckFile {
    public CheckFile()
    {

    }

    private CheckFileResponse FileNameLengthOK(int fileNameLength)
    {
        // A length of exactly 255 passes, while 256 fails and the message reports 256 next to the
        // limit.
        int maxFileNameLength = 255;
        if (fileNameLength <= maxFileNameLength)
        {
            return new CheckFileResponse(true, "");
        }
        var errorText = "Den fil du forsøger at uploade har et filnavn der er " + fileNameLength + " tegn langt. Den maximalt tilladte længde er " + maxFileNameLength + " tegn.";
        return new CheckFileResponse(false, errorText);
    }

    private CheckFileResponse FileSizeOK(int fileSizeBytes)
    {
        // Uses the caller's byte count rather than file.Length. The bound is exclusive, so
        // 10,499,999 passes and 10,500,000 fails.
        if (fileSizeBytes < 10500000)
        {
        return new CheckFileResponse(true, "");
        }
        // Converts to binary megabytes with two decimals, so 15,728,640 / 1,048,576 gives "15.00".
        // The decimal separator follows the current culture.
        var fileSizeMB = String.Format("{0:0.00}", (fileSizeBytes / 1048576.0));
        var errorText = "Den fil du forsøger at uploade er på " + fileSizeMB + " MB. Den maximalt tilladte fil-størrelse er 10 MB.";
        return new CheckFileResponse(false, errorText);
    }

    /// <summary>
    /// Returns true only when the array holds at least 16 bytes and starts with the signature
    /// listed for ext. Extensions without a case fall through the switch and return false.
    /// </summary>
    private bool FileExtMatch(byte[] file, string ext)
    {
        bool isOK = false;
        // The 16-byte floor covers the longest signature read below, so no index goes out of
        // range. It also rejects shorter files whose leading bytes would otherwise match.
        if (file == null || file.Length < 16)
        {
            return isOK;
        }
        switch (ext)
        {
            case ".pdf": // Acrobat
                if (file[0] == 0x25 && file[1] == 0x50 && file[2] == 0x44 && file[3] == 0x46 && file[4] == 0x2D)
                {
                    isOK = true;
                }
                break;
            case ".docx": // all MS 2007 Docs
            case ".xlsx": // all MS 2007 Xls
            case ".pptx": // all MS 2007 Ppt
                if (file[0] == 0x50 && file[1] == 0x4B && file[2] == 0x03 && file[3] == 0x04 && file[4] == 0x14
                    && file[5] == 0x00 && file[6] == 0x06 && file[7] == 0x00)
                {
                    isOK = true;
                }
                break;
            case ".doc": // all MS 97-2003 Docs
            case ".xls": // all MS 97-2003 Xls
            case ".ppt": // all MS 97-2003 Ppt
                if (file[0] == 0xD0 && file[1] == 0xCF && file[2] == 0x11 && file[3] == 0xE0 && file[4] == 0xA1
                    && file[5] == 0xB1 && file[6] == 0x1A && file[7] == 0xE1)
                {
                    isOK = true;
                }
                break;
            case ".jpeg": // jpg & jpeg
            case ".jpg":
                if (file[0] == 0xFF && file[1] == 0xD8)
                {
                    isOK = true;
                }
                break;
            case ".png":
                if (file[0] == 0x89 && file[1] == 0x50 && file[2] == 0x4E && file[3] == 0x47 && file[4] == 0x0D
                    && file[5] == 0x0A && file[6] == 0x1A && file[7] == 0x0A && file[8] == 0x00 && file[9] == 0x00
                    && file[10] == 0x00 && file[11] == 0x0D && file[12] == 0x49 && file[13] == 0x48 && file[14] == 0x44
                    && file[15] == 0x52)
                {
                    isOK = true;
                }
                break;
            case ".gif":
                if (file[0] == 0x47 && file[1] == 0x49 && file[2] == 0x46)
                {
                    isOK = true;
                }
                break;
        }
        return isOK;
    }

    private CheckFileResponse FileExtOK(byte[] file, string fileExt)
    {
        var allowedExts = new string[] { ".jpg", ".jpeg", ".gif", ".png" };
        foreach (string allowedExt in allowedExts)
        {
            // The comparison is exact and case-sensitive, so ".JPG" is not found and gets the
            // not-allowed message rather than the damaged one.
            if (fileExt == allowedExt)
            {
                // A listed extension whose bytes don't match, including a null array, is reported
                // as damaged.
                if (FileExtMatch(file, fileExt))
                {
                    return new CheckFileResponse(true, "");
                }
                else
                {
                    return new CheckFileResponse(false, "Den fil du forsøger at uploade er beskadiget!");
                }
            }
        }
        var extensionListText = "";
        // Yields " .jpg .jpeg .gif .png", with each entry preceded by a space, appended after the
        // colon.
        for (int i = 0; i < allowedExts.Length; i++)
        {
          extensionListText = extensionListText + " " + allowedExts[i];
        }
        return new CheckFileResponse(false, "Den fil du forsøger at uploades extension er ikke tilladt! Tilladte fil extensions:" + extensionListText);
    }

    /// <summary>
    /// Stops at the first failure, so a too-long name is reported even when the size and content
    /// are also wrong.
    /// </summary>
    public CheckFileResponse FileOK(int fileSizeBytes, byte[] file, string fileExt, int fileNameLength)
    {
        CheckFileResponse fileNameLengthOK = FileNameLengthOK(fileNameLength);
        if (!fileNameLengthOK.FileOK)
        {
            return fileNameLengthOK;
        }
        CheckFileResponse fileSizeOK = FileSizeOK(fileSizeBytes);
        if (!fileSizeOK.FileOK)
        {
            return fileSizeOK;
        }
        CheckFileResponse fileExtOK = FileExtOK(file, fileExt);
        if (!fileExtOK.FileOK)
        {
            return fileExtOK;
        }
        return new CheckFileResponse(true, "");
    }
}

/// <summary>
/// Carries the outcome and message, set once by the constructor and exposed read-only.
/// </summary>
public class CheckFileResponse
{
    private bool fileOK;
    private string errorText = string.Empty;

    public CheckFileResponse(bool fileOK, string errorText)
    {
        this.fileOK = fileOK;
        this.errorText = errorText;
    }

    public bool FileOK
    {
        get { return fileOK; }
    }

    public string ErrorText
    {
        get {
            return errorText; 
        }
    }
}
