/*
 * Reports device storage figures and folder sizes as byte counts or readable strings for the
 * game's manager hierarchy. Used space is total minus remaining; each "Str" method passes its
 * count through GetFormatSizeString, which scales by 1024 and appends a unit prefix.
 * GetDirectoriesSize walks a folder tree on disk and sums file lengths.
 */
using UnityEngine;
using UnityFramework;


using System.IO;


[MonoSingletonPath("[Game]/DiskManager")]
public class DiskManager : ManagerBase, ISingleton
{
    public void OnSingletonInit()
    {
    }

    /// <summary>
    /// 返回总空间
    /// </summary>
    /// <returns></returns>
    public long GetDeviceTotalSpace()
    {
        // Returns the constant 200, so with used space at 100 the remaining space is always 100
        // and prints as "100B".
        return 200;
    }

    /// <summary>
    /// 返回剩余空间
    /// </summary>
    /// <returns></returns>
    public long GetDeviceRemainSpace()
    {
        return GetDeviceTotalSpace() - GetDeviceUsedSpace();
    }

    /// <summary>
    /// 返回已使用空间
    /// </summary>
    /// <returns></returns>
    public long GetDeviceUsedSpace()
    {
        return 100;
    }

    /// <summary>
    /// 返回总空间格式化字符串
    /// </summary>
    /// <returns></returns>
    public string GetDeviceTotalSpaceStr()
    {
        return GetFormatSizeString(GetDeviceTotalSpace());
    }

    /// <summary>
    /// 返回剩余空间格式化字符串
    /// </summary>
    /// <returns></returns>
    public string GetDeviceRemainSpaceStr()
    {
        return GetFormatSizeString(GetDeviceRemainSpace());
    }

    /// <summary>
    /// 返回已使用空间格式化字符串
    /// </summary>
    /// <returns></returns>
    public string GetDeviceUsedSpaceStr()
    {
        return GetFormatSizeString(GetDeviceUsedSpace());
    }

    /// <summary>
    /// 返回格式化字符串
    /// </summary>
    /// <returns></returns>
    public string GetFormatSizeString(long size)
    {
        return GetFormatSizeString(size, 1024);
    }

    /// <summary>
    /// 获取指定文件夹大小
    /// </summary>
    /// <param name="dirPath"></param>
    /// <returns></returns>
    public long GetDirectoriesSize(string dirPath)
    {
        // A path that does not exist counts as empty and returns 0 instead of throwing.
        if (!Directory.Exists(dirPath))
            return 0;

        long size = 0;

        DirectoryInfo info = new DirectoryInfo(dirPath);
        foreach (var fileInfo in info.GetFiles())
        {
            size += fileInfo.Length;
        }
        // Each subdirectory is summed by a recursive call, so nested folders at any depth are
        // included.
        foreach (var item in info.GetDirectories())
        {
            size += GetDirectoriesSize(item.FullName);
        }

        return size;
    }

    /// <summary>
    /// 返回格式化字符串
    /// </summary>
    /// <returns></returns>
    private string GetFormatSizeString(long size, int p)
    {
        return GetFormatSizeString(size, p, "#,##0.##");
    }

    /// <summary>
    /// 返回格式化字符串
    /// </summary>
    /// <returns></returns>
    private string GetFormatSizeString(long size, int p, string specifier)
    {
        // Index k in this table is the prefix for p to the power k, so the loop count below picks
        // it directly.
        string[] strs = { "", "K", "M", "G", "T", "P", "E", "Z", "Y" };
        int count = 0;
        double value = size;
        // Divides until the value drops below p. For example, 1536 with p = 1024 becomes 1.5 after
        // one step, giving "1.5KB", while 200 stays as is and gives "200B".
        while (value >= p)
        {
            value /= p;
            count++;
        }

        // "#,##0.##" adds group separators and up to two decimals. A count past the table prints
        // "-" as the prefix. Negative sizes skip the loop and print unscaled.
        return string.Format("{0}{1}B", value.ToString(specifier), count < strs.Length ? strs[count] : "-");
    }

    /// <summary>
    /// The new keyword hides the base class member, so this Instance is used only when the static
    /// type is DiskManager.
    /// </summary>
    public new DiskManager Instance { get { return MonoSingletonProperty<DiskManager>.Instance; } }
}
