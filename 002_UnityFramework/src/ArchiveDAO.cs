/*
 * Stores and removes the player's learning records as JSON `.sav` files on disk, and sends the
 * same records to the server through `ProxyNetData`. Player, topic and step saves all follow one
 * pattern: check the object and its `_localSavePath`, create the folder if needed, then write
 * `<id>.sav`. Answer recordings take a separate route. Samples are copied out of the `AudioClip`
 * and handed to `ArchiveManager` to write. The file can later be read back as Base64 text for
 * `UpLoadAnswerAudio`. It is deleted together with its step. Each method logs an error and does
 * nothing else when a required value is null or empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 玩家学习数据数据访问(local/net)
/// 打开学习数据的职责（数据读取策略），
/// </summary>
public class ArchiveDAO
{
    /// <summary>
    /// 玩家PAuth
    /// </summary>
    private static string PlayerPAuth
    {
        get
        {
            // This is read from `ProxyPlayer` on every access and is not cached, so each upload
            // uses the account's `PAuth` as it stands at the moment of the call.
            return ProxyPlayer.Instance.UserAccountInfo.PAuth;
        }
    }
    
    /// <summary>
    ///  将玩家数据保存到本地
    /// </summary>
    /// <param name="archivePlayer"></param>
    public static void SaveArchivePlayerToLocal(ArchivePlayer archivePlayer)
    {
        // Writes the player's JSON to `<_localSavePath>/<PlayerId>.sav`. A null player or an empty
        // path only logs an error, and no folder or file is touched.
        if (archivePlayer != null && !String.IsNullOrEmpty(archivePlayer._localSavePath))
        {
            //文件夹不存在则创建
            if (!Directory.Exists(archivePlayer._localSavePath))
            {
                Directory.CreateDirectory(archivePlayer._localSavePath);
            }
            string content = archivePlayer.ToJson();
            string fileName = archivePlayer.PlayerId + ".sav";
            FileTool.WriteTxtFile(archivePlayer._localSavePath, fileName, content);
        }
        else
        {
            XMDebug.LogError("保存Player到本地时，有必要数据为空!");
        }
    }

    /// <summary>
    /// 将话题数据保存到本地
    /// </summary>
    /// <param name="archiveTopic"></param>
    public static void SaveArchiveTopicToLocal(ArchiveTopic archiveTopic)
    {
        // The file is keyed by `TopicId`, so saving the same topic again targets the same `.sav`
        // file.
        if (archiveTopic != null && !string.IsNullOrEmpty(archiveTopic._localSavePath))
        {
            if (!Directory.Exists(archiveTopic._localSavePath))
            {
                Directory.CreateDirectory(archiveTopic._localSavePath);
            }
            string content = archiveTopic.ToJson();
            string fileName = archiveTopic.TopicId + ".sav";
            FileTool.WriteTxtFile(archiveTopic._localSavePath, fileName, content);
        }
        else
        {
            XMDebug.LogError("保存Topic到本地时，有必要数据为空!");
        }
    }
    /// <summary>
    /// 上传Topic数据到服务端
    /// </summary>
    /// <param name="archiveTopic"></param>
    public static void UpLoadArchiveTopic(ArchiveTopic archiveTopic)
    {
        if (archiveTopic != null)
        {
            // Every field is sent as a string. `SavedStepId` is joined with commas, so step ids
            // `a`, `b`, `c` become `"a,b,c"`. `SaveDate` goes through its default `ToString`.
            ProxyNetData.Instance.SubmitTopicRecord(PlayerPAuth, archiveTopic._rate.ToString(), archiveTopic.IsGetBonus.ToString(),
                  archiveTopic._listenScore.ToString(), archiveTopic._readScore.ToString(),
                  archiveTopic.SaveDate.ToString(), String.Join(",", archiveTopic.SavedStepId),
                  archiveTopic._speakScore.ToString(), archiveTopic.Title, archiveTopic.TopicId,
                  archiveTopic._writeScore.ToString());
        }
        else
        {
            XMDebug.LogError("上传Topic到服务端时，有必要数据为空!");
        }
    }
    /// <summary>
    /// 存储TopicStep到本地
    /// </summary>
    /// <param name="archiveStep"></param>
    public static void SaveArchiveTopicStepToLocal(ArchiveTopicStep archiveStep)
    {
        if (archiveStep != null && !string.IsNullOrEmpty(archiveStep._localSavePath))
        {
            if (!Directory.Exists(archiveStep._localSavePath))
            {
                Directory.CreateDirectory(archiveStep._localSavePath);
            }
            // The name is keyed by the step `Id`. `DeleteArchiveTopicStepFromLocal` builds the
            // same name, so the two must stay in step.
            string fileName = archiveStep.Id + ".sav";
            string content = archiveStep.ToJson();
            FileTool.WriteTxtFile(archiveStep._localSavePath, fileName, content);
        }
        else
        {
            XMDebug.LogError("保存TopicStep到本地时，有必要数据为空!");
        }
    }

    /// <summary>
    /// 上传ArchiveTopicStep数据到服务端
    /// </summary>
    /// <param name="archiveStep"></param>
    public static void UpLoadArchiveTopicStep(ArchiveTopicStep archiveStep)
    {
        if (archiveStep != null)
        {
            // `Index` and `Type` are not held on the archive step, so the lesson's `TopicStepData`
            // is looked up by `Id`. When that lookup returns null, nothing is sent.
            TopicStepData data = ProxyLesson.Instance.GetStepById(archiveStep.Id);
            if (data != null)
            {
                // `Type` is sent as its integer enum value, not as its name.
                ProxyNetData.Instance.SubmitLearnRecord(PlayerPAuth, archiveStep.AnswersJson(),
                    archiveStep.HistoryStarScore.ToString(),
                    archiveStep.Id, data.Index.ToString(),
                    archiveStep.NeedSave.ToString(), archiveStep.Passed.ToString(),
                    archiveStep.SaveDate.ToString(), archiveStep.StepScore.ToString(),
                    ((int)data.Type).ToString());
            }
            else
            {
                XMDebug.LogError("上传TopicStep到服务端时，有必要数据为空!");
            }

        }
        else
        {
            XMDebug.LogError("上传TopicStep到服务端时，有必要数据为空!");
        }
    }
    /// <summary>
    /// 删除本地ArchiveTopicStep数据
    /// </summary>
    /// <param name="archiveStep"></param>
    public static void DeleteArchiveTopicStepFromLocal(ArchiveTopicStep archiveStep)
    {
        if (archiveStep != null && !string.IsNullOrEmpty(archiveStep._localSavePath))
        {
			// Audio recordings are removed first, then the step's `.sav` file. Only answers with
			// both an audio directory and a key have a recording to delete.
			List<ArchiveAnswer> answerList = archiveStep.ArchiveAnswerList;
			if (answerList != null) {
				for (int i = 0; i < answerList.Count; i++) {
					//如有声音则删除
					if (!String.IsNullOrEmpty (answerList [i].SpellAudioLoadURL) && !String.IsNullOrEmpty (answerList [i].SpellAudioLocalsouceKey)) {
						DeleteAnswerAudioStreamFromLocal (answerList [i]);
					}
				}
			}
			//删除汇总的对应文件
			string fileName = archiveStep.Id+".sav";
			FileTool.DeleteFile(archiveStep._localSavePath, fileName);
        }
        else
        {
            XMDebug.LogError("删除本地Step数据时，有必要数据为空!");
        }
    }

    /// <summary>
    /// 保存回答的拼读录音到本地
    /// </summary>
    /// <param name="answer">库录音对象</param>
    public static void SaveAnswerAudioStreamToLocal(ArchiveAnswer answer, Action<string> finishCallback)
    {
        // The file path is the directory string with the key appended directly. The directory
        // value must end with a separator for the file to land inside the folder created below.
        if (answer.AnswerSpellAudio != null && !string.IsNullOrEmpty(answer.SpellAudioLoadURL) && !string.IsNullOrEmpty(answer.SpellAudioLocalsouceKey))
        {
            AudioClip clip = answer.AnswerSpellAudio;
            string filePath = answer.SpellAudioLoadURL + answer.SpellAudioLocalsouceKey;
            //文件夹不存在则创建
            if (!Directory.Exists(answer.SpellAudioLoadURL))
            {
                Directory.CreateDirectory(answer.SpellAudioLoadURL);
            }
            // `GetData` fills interleaved samples for all channels, so the buffer is samples ×
            // channels long. For example, 44100 frames in stereo need 88200 floats.
            float[] samples = new float[clip.samples * clip.channels];
            clip.GetData(samples, 0);
            ArchiveManager.ThreadData data = new ArchiveManager.ThreadData();
            data.filePath = filePath;
            data.samples = samples;
            // `SaveAudio` receives its own float array and path, so releasing the clip right after
            // this call does not affect the data being written. The callback is passed through to
            // `ArchiveManager` unchanged.
            ArchiveManager.Instance.SaveAudio(data, finishCallback);
            //后续不再使用本地的音频资源
            answer.AnswerSpellAudio = null;
        }
        else
        {
            XMDebug.LogError("保存音频到本地时，有必要数据为空!");
        }
    }
    /// <summary>
    /// 加载本地的音频流文件
    /// </summary>
    /// <param name="answer">LP信息</param>
    /// <returns></returns>
    public static string LoadLocalAnswerAudioContent(ArchiveAnswer answer)
    {
        // Returns the whole file as Base64 text. It returns an empty string when the inputs are
        // missing or no file exists. An empty result makes `UpLoadAnswerAudio` log an error and
        // skip the upload.
        string content = "";
        if (answer != null && !string.IsNullOrEmpty(answer.SpellAudioLoadURL) && !string.IsNullOrEmpty(answer.SpellAudioLocalsouceKey))
        {
            string audio = answer.SpellAudioLoadURL + answer.SpellAudioLocalsouceKey;
            if (FileTool.ExistsFile(audio))
            {
                // The `using` block closes the stream even if reading throws.
                using (FileStream fs = new FileStream(audio, FileMode.Open))
                {
                    byte[] data = new byte[fs.Length];
                    fs.Read(data, 0, data.Length);
                    content = Convert.ToBase64String(data, 0, data.Length);
                }
            }
        }
        else
        {
            XMDebug.LogError("加载本地音频流文件时，有必要数据为空!");
        }
        return content;
    }

    /// <summary>
    /// 上传音频文件到服务端
    /// </summary>
    /// <param name="content">音频内容</param>
    /// <param name="fileName">文件名</param>
    public static void UpLoadAnswerAudio(string content, string fileName)
    {
        // Both the Base64 content and the file name are required. The player's `PAuth` is added
        // here from the current account.
        if (!string.IsNullOrEmpty(content) && !string.IsNullOrEmpty(fileName))
        {
            ProxyNetData.Instance.SubmitAudioFile(PlayerPAuth, content, fileName);
        }
        else
        {
            XMDebug.LogError("上传回答音频到服务端时，有必要数据为空!");
        }
    }

    /// <summary>
    /// 删除本地Answer的音频文件
    /// </summary>
    /// <param name="answer"></param>
    public static void DeleteAnswerAudioStreamFromLocal(ArchiveAnswer answer)
    {
        if (answer != null && !string.IsNullOrEmpty(answer.SpellAudioLoadURL) && !string.IsNullOrEmpty(answer.SpellAudioLocalsouceKey))
        {
            // Removes both the saved file and any clip still held in memory. `UnloadAudioData`
            // frees the clip's sample data before the reference is cleared.
            string filePath = answer.SpellAudioLoadURL + answer.SpellAudioLocalsouceKey;
            if (FileTool.ExistsFile(filePath))
            {
                FileTool.DeleteFile(filePath);
            }
            if (answer.AnswerSpellAudio != null)
            {
                answer.AnswerSpellAudio.UnloadAudioData();
                answer.AnswerSpellAudio = null;
            }
        }
        else
        {
            XMDebug.LogError("删除本地音频时，有必要数据为空!");
        }
    }
}
