/*
 * Writes in-game log text to a .txt file in the app's persistent data folder and mails it as an
 * attachment over SSL SMTP. A debug panel lists the saved log files and picks a recipient.
 * LogsSendPanel gathers the recipient, bug ID and note from its UI, then calls one of the two
 * public send methods on GMLogsSystem. Each send method makes a temporary timestamped log file,
 * passes it to SendMail, deletes it in finally and reports through the SendResult callback. The
 * From address and SMTP credentials come from EditDefaultPostConfig, so it must run before a send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net;
using System.Net.Mail;
using System.IO;
using UnityEngine;

public class GMLogsSystem : MonoBehaviour
{
    private string localLogPath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, "Log");
        }
    }
    /// <summary>
    /// A new name is built on every read, from the current local time down to the second. Two reads
    /// within the same second therefore give the same path.
    /// </summary>
    private string logFileNamePath
    {
        get
        {
            return Path.Combine(localLogPath,"ingame_log" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt");
        }
    }

    private string defaultPostServerHost
    {
        get
        {
            return "smtp.exmail.qq.com";
        }
    }


    private string defaultPostDisplayName
    {
        get
        {
            return "Log机器人";
        }
    }

    private string defaultPostMail = "";

    private string defaultPostMailPWD = "";

    /// <summary>
    /// Subject template holding the app version, a &lt;bugID&gt; placeholder that SendMail
    /// replaces, and the send time in local time.
    /// </summary>
    private string MainSubject
    {
        get
        {
            return "[英语V" + Application.version + " log文件]-<bugID>-[" + DateTime.Now.ToString("yyyy-MM-dd--HH:mm:ss") + "]";
        }
    }


    /// <summary>
    /// Stores the account and password that SendMail uses both as the From address and as the SMTP
    /// credentials; nothing is checked here.
    /// </summary>
    public void EditDefaultPostConfig(string ac,string pwd)
    {
        defaultPostMail = ac;
        defaultPostMailPWD = pwd;
    }

    /// <summary>
    /// Returns the .txt files newest first by last write time. When the folder does not exist it
    /// returns an empty list, so callers get no null.
    /// </summary>
    public List<FileInfo> GetLocalLogsFiles()
    {
        if (!Directory.Exists(localLogPath)) return new List<FileInfo>();

        return new DirectoryInfo(localLogPath).GetFiles("*.txt").OrderByDescending(item => item.LastWriteTime).ToList();
    }


    /// <summary>
    /// Being async void, this cannot be awaited, so the outcome is reported only through callback
    /// from the finally block. If no debug console exists, SaveDebugLogsToFile returns null,
    /// SendMail throws on it, and the callback receives false with the failure message.
    /// </summary>
    public async void SendMailWithCurrent(string toMail, string bugID, string context, SendResult callback)
    {
        bool result = true;
        string msg = "邮件发送成功！";

        var currentLogs = SaveDebugLogsToFile();

        try
        {
            await SendMail(toMail, currentLogs,bugID,context);
        }
        catch(Exception ex)
        {
            result = false;
            msg = "邮件发送失败！";
            Debug.LogError("邮件发送出现异常：" + ex.Message);
        }
        finally
        {
            // The snapshot exists only for this mail, so it is removed after success or failure.
            // The null check covers the case where no snapshot was written.
            currentLogs?.Delete();
            callback?.Invoke(result, msg);
        }
    }



    public async void SendMailWithFile(string toMail, FileInfo file,string bugID,string context, SendResult callback)
    {
        bool result = true;
        string msg = "邮件发送成功！";

        // The chosen file is copied under a fresh timestamped name, so the Delete in finally
        // removes only the copy and the listed log stays on disk.
        var currentLogs = file.CopyTo(logFileNamePath);

        try
        {
            await SendMail(toMail, currentLogs, bugID, context);
        }
        catch (Exception ex)
        {
            result = false;
            msg = "邮件发送失败！";
            Debug.LogError("邮件发送出现异常：" + ex.Message);
        }
        finally
        {
            currentLogs.Delete();
            callback?.Invoke(result, msg);
        }
    }

    /// <summary>
    /// Returns the SmtpClient task without awaiting it, so send errors surface in the caller's
    /// catch. The null-file check throws before any task exists. &lt;bugID&gt; in the subject
    /// becomes a bracketed bug number, or a placeholder word when bugID is null or empty. The body
    /// puts platform, app version and the DeviceEventHandle device ID under the caller's text.
    /// </summary>
    private Task SendMail(string toMail, FileInfo file, string bugID = "",string context="")
    {
        if (file == null) throw new Exception("指定的log文件为空。");


        var mail = new System.Net.Mail.MailMessage();
        MailAddress from = new MailAddress(defaultPostMail, defaultPostDisplayName);

        Attachment attachment = new Attachment(file.FullName);
        string subject = MainSubject.Replace("<bugID>", "[相关Bug编号: " + (string.IsNullOrEmpty(bugID)?"无":bugID) + "]");
        mail.Attachments.Add(attachment);
        mail.From = from;
        mail.To.Add(toMail);
        mail.Subject = subject;
        mail.Body = string.Format("{0}\r\n\r\n测试设备平台: {1}\r\nAPP版本: {2}\r\n目标设备号：{3}\r\n", context, Application.platform, Application.version,
            UnityFramework.DeviceEventHandle.Instance.GetDeviceUUID());
        mail.BodyEncoding = Encoding.UTF8;
        mail.SubjectEncoding = Encoding.UTF8;
        mail.IsBodyHtml = false;
        mail.Priority = MailPriority.Normal;

        SmtpClient mySmtp = new SmtpClient(defaultPostServerHost);
        mySmtp.EnableSsl = true;
        mySmtp.Credentials = new NetworkCredential(defaultPostMail, defaultPostMailPWD);
        mySmtp.Timeout = 10000;

        return mySmtp.SendMailAsync(mail);
    }


    /// <summary>
    /// Writes everything the scene's DebugLogManager returns from GetAllLogs to a new timestamped
    /// file and returns it. With no manager it logs an error and returns null. The Log folder is
    /// not created here.
    /// </summary>
    private FileInfo SaveDebugLogsToFile()
    {
        var logs = FindObjectOfType<IngameDebugConsole.DebugLogManager>();

        if (logs == null)
        {
            Debug.LogError("没有找到悬浮控制台噢~");
            return null;
        }

        string path = logFileNamePath;
        File.WriteAllText(path, logs.GetAllLogs());
        return new FileInfo(path);
    }

    /// <summary>
    /// Signature shared by both send methods: a success flag and a user-facing message.
    /// </summary>
    public delegate void SendResult(bool success, string message);
}



/// <summary>
/// Debug UI for mailing logs. It shows saved log files as toggle rows and takes a recipient, bug ID
/// and note, then hands them to GMLogsSystem while a loading UI is open.
/// </summary>
public class LogsSendPanel : MonoBehaviour
{
    [SerializeField]
    GMLogsSystem logManager;
    [SerializeField]
    UnityEngine.UI.ScrollRect LogListRect;
    [SerializeField]
    GMLogsItem LogsItem;

    [SerializeField]
    UnityEngine.UI.InputField BugIDText;
    [SerializeField]
    UnityEngine.UI.Dropdown DeveloperDropdown;
    [SerializeField]
    UnityEngine.UI.InputField MarkText;
    [SerializeField]
    UnityEngine.UI.Button SendSelectLogBtn;
    [SerializeField]
    UnityEngine.UI.Button SendCurrendLogBtn;
    

    [SerializeField]
    UnityEngine.UI.Button EditPostMailAccountBtn;


    /// <summary>
    /// Keys become dropdown labels and values are mail addresses. Dropdown index n picks the n-th
    /// entry in the dictionary's enumeration order, the same order Start used to add the keys as
    /// options.
    /// </summary>
    Dictionary<string, string> deverlopers = new Dictionary<string, string>()
    {
    };

    /// <summary>
    /// Starts as the first dictionary value, or null when there are no entries; the send handlers
    /// treat null or empty as no recipient chosen.
    /// </summary>
    string selectToMail = "";

    List<FileInfo> logFileList;

    List<GMLogsItem> logsItemList;

    private void Start()
    {
        logsItemList = new List<GMLogsItem>();

        logFileList = logManager.GetLocalLogsFiles();

        foreach (var item in logFileList)
        {
            var logsItem = Instantiate<GMLogsItem>(LogsItem,LogListRect.content);

            logsItem.gameObject.SetActive(true);

            // Size is bytes divided by 1000 and rounded to one decimal, e.g. a 15360-byte file
            // shows 15.4.
            logsItem.titleLabel.text = string.Format("时间:{0} \n大小:{1}kb", item.LastWriteTime.ToString("HH:mm:ss (MM月dd日)"),(Math.Round(item.Length / 1000.0f,1)));
            logsItem.file = item;

            logsItemList.Add(logsItem);

        }

        //初始化收件人
        DeveloperDropdown.AddOptions(deverlopers.Keys.ToList());
        selectToMail = deverlopers.Values.FirstOrDefault();

        DeveloperDropdown.onValueChanged.AddListener(OnSwitchDeveloper);
        SendSelectLogBtn.onClick.AddListener(OnSendSelectClick);
        SendCurrendLogBtn.onClick.AddListener(OnSendCurrentClick);
        EditPostMailAccountBtn.onClick.AddListener(OnEditPostAccountClick);
    }

    /// <summary>
    /// Destroys the spawned rows and removes exactly the listeners Start added.
    /// </summary>
    private void OnDestroy()
    {
        foreach (var item in logsItemList)
        {
            Destroy(item.gameObject);
        }

        logFileList.Clear();

        DeveloperDropdown.onValueChanged.RemoveListener(OnSwitchDeveloper);
        SendSelectLogBtn.onClick.RemoveListener(OnSendSelectClick);
        SendCurrendLogBtn.onClick.RemoveListener(OnSendCurrentClick);
        EditPostMailAccountBtn.onClick.RemoveListener(OnEditPostAccountClick);
    }

    void OnSwitchDeveloper(int index)
    {
        // For an out-of-range index, ElementAtOrDefault yields a default pair whose Value is null,
        // so a later send reports no recipient.
        selectToMail = deverlopers.ElementAtOrDefault(index).Value;
    }

    /// <summary>
    /// 发送选中离线log文件
    /// </summary>
    private void OnSendSelectClick()
    {
        // Checks run in order: network, then recipient, then selected file. The loading UI opens
        // only after all pass, so an early return leaves nothing to close.
        if(!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        if (string.IsNullOrEmpty(selectToMail))
        {
             Toast.Show("未选择要发送的人员");
            return;
        }



        var file = GetSelectLog();

        if(file == null)
        {
            Toast.Show("未选择对应log文件。");
            return;
        }

        UnityFramework.UIManager.Instance.OpenUI(UnityFramework.EUITYPE.LoadingSimple);

        // The callback runs from SendMailWithFile's finally block, closing the loading UI after
        // success or failure.
        logManager.SendMailWithFile(selectToMail, file, BugIDText.text, MarkText.text, (success, msg) =>
         {
             UnityFramework.UIManager.Instance.CloseUI(UnityFramework.EUITYPE.LoadingSimple);

             Toast.Show(msg);
         });
    }

    private void OnSendCurrentClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        if (string.IsNullOrEmpty(selectToMail))
        {
            Toast.Show("未选择要发送的人员");
            return;
        }

        // Same flow as the selected-file send, but the log text is captured from the live console
        // at send time.
        UnityFramework.UIManager.Instance.OpenUI(UnityFramework.EUITYPE.LoadingSimple);

        logManager.SendMailWithCurrent(selectToMail, BugIDText.text, MarkText.text, (succcess, msg) =>
        {
            UnityFramework.UIManager.Instance.CloseUI(UnityFramework.EUITYPE.LoadingSimple);
            Toast.Show(msg);
        });
    }

    private void OnEditPostAccountClick()
    {
        Toast.Show("该功能，后续开放");
    }


    FileInfo GetSelectLog()
    {
        // Takes the first row in list order whose toggle is on, or returns null when none is on.
        // If several toggles are on, only the first counts.
        var item = logsItemList.FirstOrDefault(logItem => logItem.toggle.isOn);

        if (item == null) return null;

        return item.file;
    }
}

/// <summary>
/// One list row: its label, its selection toggle and the log file it represents, all filled by
/// LogsSendPanel.
/// </summary>
public class GMLogsItem : MonoBehaviour
{
    public UnityEngine.UI.Text titleLabel;
    public UnityEngine.UI.Toggle toggle;

    public FileInfo file;

    // Use this for initialization
    void Start()
    {

    }
}
