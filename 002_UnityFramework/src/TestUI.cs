/*
 * Demo driver for UIWarpContent. It fills a static list of ItemData, passes its count to the warp
 * content and fills each row from that list through the onInitializeItem callback. Pressing Q
 * appends rows; pressing W trims or grows the list to two rows and refreshes it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TestUI : MonoBehaviour
{
    [SerializeField]
    private Texture[] Heads;

    UIWarpContent warpContent;

    void Start()
    {

        // Random.Range with ints excludes the upper bound, so the index stays below Heads.Length.
        // The same index picks the name, the description and the head texture id.
        for (int i = 0; i < 20; i++)
        {
            int index = UnityEngine.Random.Range(0, Heads.Length);

            var itemData = new ItemData(UserData.Names[index], UserData.Descs[index], index);
            UserData.itemDatas.Add(itemData);
        }

        warpContent = this.gameObject.transform.GetComponentInChildren<UIWarpContent>();
        // Rows are filled through OnInitializeItem, which looks up UserData.itemDatas by the row's
        // Index.
        warpContent.onInitializeItem = OnInitializeItem;

        warpContent.Init(UserData.itemDatas.Count);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            //增加项
            for (int i = 0; i < 3; i++)
            {

                int index = UnityEngine.Random.Range(0, Heads.Length);

                var itemData = new ItemData(UserData.Names[index], UserData.Descs[index], index);
                UserData.itemDatas.Add(itemData);

                // Each new entry's index is its position at the end of the list.
                warpContent.AddItem(UserData.itemDatas.Count - 1);
            }
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            //更新实例化项
            int num = 2;
            // With 23 entries the loop removes indices 22 down to 2, leaving two; with one entry
            // the else branch adds one. Either way the first entry is renamed and RefreshData
            // receives 2.
            if (UserData.itemDatas.Count > num)
            {
                for (int i = UserData.itemDatas.Count - 1; i >= num; i--)
                {
                    UserData.itemDatas.RemoveAt(i);
                }
                UserData.itemDatas[0].userName = "XM";
                warpContent.RefreshData(num);
            }
            else
            {
                int count = num - UserData.itemDatas.Count;
                for (int i = 0; i < count; i++)
                {

                    int index = UnityEngine.Random.Range(0, Heads.Length);

                    var itemData = new ItemData(UserData.Names[index], UserData.Descs[index], index);
                    UserData.itemDatas.Add(itemData);

                    warpContent.AddItem(UserData.itemDatas.Count - 1);
                }
                UserData.itemDatas[0].userName = "XM";
                warpContent.RefreshData(num);
            }
        }

    }

    void OnInitializeItem(UIWarpContentItem item)
    {
        // The cast assumes every row component is a TestItem.
        TestItem ti = (TestItem)item;
        var userData = UserData.itemDatas[ti.Index];
        ti.SetInfo(userData.userName, userData.desc, Heads[userData.headID]);
    }

}


public class UserData
{
    public static string[] Names = new string[] { "猫小帅", "猫小美", "张三", "李四", "王五", "赵六" };
    public static string[] Descs = new string[] { "我是猫小帅", "我是猫小美", "我是张三", "我是李四", "我是王五", "我是赵六" };

    /// <summary>
    /// Static, so entries added by Start and the key handlers pile up across every TestUI instance.
    /// </summary>
    public static List<ItemData> itemDatas = new List<ItemData>();
}

public class ItemData
{
    public string userName;
    public string desc;
    public int headID;

    public ItemData()
    {

    }

    public ItemData(string userName, string desc, int headID)
    {
        this.userName = userName;
        this.desc = desc;
        this.headID = headID;
    }

} 
