/*
 * Runs a letter-tracing exercise, one letter at a time. Letter prefabs are loaded from an asset
 * bundle into an inactive cache layer, keyed by an int id. IIntoLetter moves one letter into the
 * visible layer and lays out guide dots for its first stroke. IWriteLetter then polls touch input
 * each frame and advances along each stroke's path in screen space, painting through
 * WritePaintTool; a release resets the stroke and counts an error. AutoWriteLetter replays the
 * same paths without input. Both turn the error count into a score, and IOutofLetter pulses the
 * letter before returning it to the cache. All of these share currentLetterItem, so IIntoLetter
 * must run first.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class WriteLetterControl
{
    private const string assetBundleName = "writewithme/letter";
    /// <summary>
    /// Loaded letters by id; an entry stays under catchLevel, and so stays hidden, until
    /// IIntoLetter takes it.
    /// </summary>
    public Dictionary<int, WriteLetterItem> letteDic;
    /// <summary>
    /// Set by IIntoLetter and cleared by IOutofLetter; AutoWriteLetter, IWriteLetter and
    /// WritePointFail all read it, so it must be set while they run.
    /// </summary>
    private WriteLetterItem currentLetterItem;

    private Transform root;
    public GameObject moveTargetIcon;
    public AnimClip moveTargetAnimat;
    public List<GameObject> moveLineIcon;//用于显示正在写的一笔的所有小圆点,并且随着笔画自动增加
    /// <summary>
    /// Idle guide dots kept for reuse. InitStrokeState takes from here before instantiating new
    /// ones, and the end of every stroke moves all of moveLineIcon back here.
    /// </summary>
    public List<GameObject> moveLineIconCatch;
    public GameObject moveEndIcon;
    public ParticleSystem moveParticle;

    private WriteSkinAsset skinAsset;
    private Transform letterLevel;
    private Transform catchLevel;
    private Transform startEndIconLevel;
    private WritePaintTool paintTool;

    /// <summary>
    /// Changed only through the KEY_WRITE_LETTER_HANDELABLE broadcast. It starts false, so
    /// IWriteLetter waits frame by frame until that event sends true.
    /// </summary>
    private bool handelAble;//表示是否处理输入状态可不可处理,用于不操作时的输入处理
    public WriteLetterControl(Transform root, WriteSkinAsset skinAsset)
    {
        // OnDestroy removes this listener, so it must be called when this object is dropped.
        BroadcastManager.AddListener<bool>((ushort)BroadcastEvent.KEY_WRITE_LETTER_HANDELABLE, SetHandelAble);
        this.root = root;
        this.skinAsset = skinAsset;
        letteDic = new Dictionary<int, WriteLetterItem>();
        paintTool = new WritePaintTool(skinAsset.fillColor, skinAsset.paintBrushMat);
        writeScoreHandle = new WriteScoreHandle();
        camera = GameController.Instance.GameSceneCamera;
        InitIconAsset();
    }

    /// <summary>
    /// Builds three layers under root in this order, so the markers layer draws above the letter
    /// layer: letterLevel for the visible letter, catchLevel as an inactive holding area that hides
    /// anything parented to it, and startEndIconLevel for the target and end markers, which both
    /// start hidden.
    /// </summary>
    private void InitIconAsset()
    {
        letterLevel = new GameObject("[LetterLevel]").transform;
        letterLevel.transform.SetParent(root);
        letterLevel.transform.localScale = Vector3.one;

        catchLevel = new GameObject("[Catch]").transform;
        catchLevel.transform.SetParent(root);
        catchLevel.transform.localScale = Vector3.one;
        catchLevel.gameObject.SetActive(false);

        startEndIconLevel = new GameObject("[StartEndIconLevel]").transform;
        startEndIconLevel.transform.SetParent(root);
        startEndIconLevel.transform.localScale = Vector3.one;

        moveEndIcon = GameObject.Instantiate(skinAsset.moveEndIcon, startEndIconLevel);
        moveEndIcon.transform.localPosition = Vector3.zero;
        moveEndIcon.transform.localScale = Vector3.one;
        moveEndIcon.SetActive(false);

        moveTargetIcon = GameObject.Instantiate(skinAsset.moveTargetIcon, startEndIconLevel);
        moveTargetIcon.transform.localPosition = Vector3.zero;
        moveTargetIcon.transform.localScale = Vector3.one;
        // The animator and particle system under the target icon are what WritePointSuccess and
        // WritePointFail start and stop.
        moveTargetAnimat = moveTargetIcon.transform.GetComponentInChildren<AnimClip>();
        moveParticle = moveTargetIcon.GetComponentInChildren<ParticleSystem>();
        moveTargetIcon.SetActive(false);

        moveLineIcon = new List<GameObject>();
        moveLineIconCatch = new List<GameObject>();
    }

    /// <summary>
    /// Skips ids already present in letteDic so that nothing is loaded twice, then batch-loads the
    /// rest. It removes those ids from the caller's dictionary in place.
    /// </summary>
    public IEnumerator ILoadLetter(Dictionary<int, string> assetDic)
    {
        // Keys are collected first because removing from a Dictionary while enumerating it throws.
        List<int> rList = new List<int>();
        foreach (var item in assetDic)
        {
            if (letteDic.ContainsKey(item.Key))
            {
                rList.Add(item.Key);
            }
        }

        for (int i = 0; i < rList.Count; i++)
        {
            assetDic.Remove(rList[i]);
        }

        yield return ILoadLetters(assetDic);
    }

    private IEnumerator ILoadLetter(int curSubject, string str)
    {
        bool isLoad = false;
        WriteLetterItem writeLetter = null;
        // isLoad is set even when asset is null, so the wait loop below ends as soon as the
        // callback runs.
        AssetItem assetItem = new AssetItem(assetBundleName, str).SetHotUpdate(true).SetFinishCallBack((asset) =>
        {
            if (asset != null)
            {
                GameObject assetObj = GameObject.Instantiate((GameObject)asset.AssetObjectDic[str]);
                writeLetter = assetObj.GetComponent<WriteLetterItem>();

                ResourcesManager.Instance.UnLoad(asset);
            }

            isLoad = true;
        });
        ResourcesManager.Instance.Load(assetItem);

        // Polls once per fixed-update step until the callback has fired, reusing a single wait
        // object.
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while (!isLoad)
        {
            yield return wait;
        }

        LetterLoadDoneInit(curSubject, writeLetter);
    }

    private IEnumerator ILoadLetters(Dictionary<int, string> assetDic)
    {
        bool isLoad = false;
        Dictionary<int, WriteLetterItem> loadDic = new Dictionary<int, WriteLetterItem>();

        // All names are requested through one AssetItem. The instances are collected in loadDic
        // and registered only after the wait.
        AssetItem assetItem = new AssetItem(assetBundleName, assetDic.Values.ToArray()).SetHotUpdate(true).SetFinishCallBack((asset) =>
        {
            if (asset != null)
            {
                GameObject assetObj = null;
                foreach (var item in assetDic)
                {
                    assetObj = GameObject.Instantiate((GameObject)asset.AssetObjectDic[item.Value]);
                    loadDic.Add(item.Key, assetObj.GetComponent<WriteLetterItem>());
                }

                ResourcesManager.Instance.UnLoad(asset);
            }

            isLoad = true;
        });
        ResourcesManager.Instance.Load(assetItem);

        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while (!isLoad)
        {
            yield return wait;
        }
        foreach (var item in loadDic)
        {
            LetterLoadDoneInit(item.Key, item.Value);
        }
    }

    /// <summary>
    /// Parks the letter under the hidden catch layer, lets it build its layers and stroke canvases,
    /// and overwrites any existing entry with the same id.
    /// </summary>
    private void LetterLoadDoneInit(int curSubject, WriteLetterItem writeLetter)
    {
        writeLetter.transform.SetParent(catchLevel);
        writeLetter.Init(skinAsset.maskAlphaMat, skinAsset.fillColor, root);
        letteDic[curSubject] = writeLetter;
    }

    /// <summary>
    /// Loads the letter on demand when its id is missing or its entry is null; Unity's == also
    /// treats a destroyed object as null. It then moves the letter to the visible layer, resets it
    /// with Prefab and prepares the first stroke's guides.
    /// </summary>
    public IEnumerator IIntoLetter(int curSubject, string str, int archive = 0)
    {
        if (!letteDic.ContainsKey(curSubject) || letteDic[curSubject] == null)
        {
            yield return ILoadLetter(curSubject, str);
        }
        currentLetterItem = letteDic[curSubject];
        currentLetterItem.transform.SetParent(letterLevel);
        // The scoring step keeps this saved score if it still falls inside the range earned in
        // this attempt.
        currentLetterItem.LastArchiveScore = archive;
        currentLetterItem.Prefab();

        yield return InitStrokeState(currentLetterItem.strokeItems[0]);
    }

    /// <summary>
    /// Shows the letter fully filled and hides the per-stroke canvases, then pulses the scale. It
    /// waits timer + 1 seconds, with timer raised to at least 1: a timer of 0.5 waits 2 s and a
    /// timer of 3 waits 4 s. With endActive false the letter goes back to the cache with cleared
    /// canvases. Either way, currentLetterItem is cleared.
    /// </summary>
    public IEnumerator IOutofLetter(float timer, bool endActive = false)
    {
        currentLetterItem.completeImg.color = skinAsset.fillColor;
        foreach (var item in currentLetterItem.strokeItems)
        {
            item.paintCanvas.gameObject.SetActive(false);
        }

        float scale = currentLetterItem.transform.localScale.x;
        float scaleTo = 0.15f;
        float scaleTime = 1f;
        var to = scale + scaleTo;
        // Each half of the pulse takes 0.5 s; for example, a scale of 1 grows to 1.15 and then
        // returns to 1.
        currentLetterItem.transform.DOScale(new Vector3(to, to, to), scaleTime / 2).OnComplete(() => { currentLetterItem.transform.DOScale(new Vector3(scale, scale, scale), scaleTime / 2); });
        timer = timer > scaleTime ? timer : scaleTime;
        yield return new WaitForSeconds(timer + 1);
        if (!endActive)
        {
            currentLetterItem.transform.SetParent(catchLevel);
            currentLetterItem.Recycling();
        }
        currentLetterItem = null;
    }

    /// <summary>
    /// A point stroke only shows the target icon at its single point. Any other stroke gets guide
    /// dots spaced about 75×scale apart, which pop in one after another. The target is then placed
    /// at the start, facing the first segment, and the end marker at the last point.
    /// </summary>
    private IEnumerator InitStrokeState(WriteLetterStrokeItem strokeItem)
    {
        if (strokeItem.Type == WriteStrokeType.Point)
        {
            moveTargetIcon.transform.localPosition = strokeItem.pathList[0];
            moveTargetIcon.transform.eulerAngles = new Vector3(0, 0, 0);
            moveTargetIcon.transform.localScale = strokeItem.BelongLetter.localScale;
            moveTargetIcon.SetActive(true);
        }
        else
        {
            List<Vector3> pathArray = strokeItem.pathList;

            float scale = strokeItem.BelongLetter.localScale.x;
            float angle = 0;
            float towLine = 75 * scale;
            float scaleTime = 0.17f;
            float length = 0;
            for (int i = 1; i < pathArray.Count; i++)
            {
                length += Vector3.Distance(pathArray[i], pathArray[i - 1]);
            }
            // The spacing is stretched so the gaps divide the length evenly. For length 400 at
            // scale 1: cutNum = 5, the remainder of 25 is split as 5 per gap, and towLine becomes
            // 80.
            int cutNum = (int)(length / towLine);
            towLine = (length - cutNum * towLine) / cutNum + towLine;
            // Any length from 75 up to but not including 150 gives cutNum 1 and towLine == length;
            // halving it puts a dot near the middle. For example, length 100 gives 50.
            if (towLine == length)
            {
                towLine = towLine / 2;
            }

            List<int> targetIndexArray = new List<int>();
            targetIndexArray.Add(0);
            float lenCache = 0f;
            // Index 0 always gets a dot. After that, a dot lands on the first path index where the
            // running distance reaches the spacing. The counter resets to 0 and drops the
            // overshoot, so dots sit on path points rather than at exact distances.
            for (int i = 1; i < pathArray.Count; i++)
            {
                lenCache += Vector3.Distance(pathArray[i], pathArray[i - 1]);
                if (lenCache >= towLine)
                {
                    targetIndexArray.Add(i);
                    lenCache = 0;
                }
            }

            for (int i = 0; i < targetIndexArray.Count; i++)
            {
                GameObject icon;
                if (moveLineIconCatch.Count > 0)
                {
                    icon = moveLineIconCatch[0];
                    moveLineIconCatch.RemoveAt(0);
                    moveLineIcon.Add(icon);
                }
                else
                {
                    icon = GameObject.Instantiate(skinAsset.moveLineIcon, catchLevel);
                    moveLineIcon.Add(icon);
                }

                // Every dot is under catchLevel at this point, so its position is read in that
                // space. SetParent then keeps the world position while moving the dot under the
                // stroke.
                icon.transform.localPosition = pathArray[targetIndexArray[i]];
                icon.transform.localScale = new Vector3(scale, scale, scale);
                icon.transform.SetParent(strokeItem.transform);
                if (skinAsset.isLineIconFollowAngle)
                {
                    // The clamp makes the last index pair with itself.
                    angle = LineMoveTool.GetVector(pathArray[Mathf.Clamp(targetIndexArray[i] + 1, 0, pathArray.Count - 1)], pathArray[Mathf.Clamp(targetIndexArray[i], 0, pathArray.Count - 1)]);
                    icon.transform.eulerAngles = new Vector3(0, 0, angle);
                }
                else
                {
                    icon.transform.eulerAngles = new Vector3(0, 0, 0);
                }

                // Dots start at zero scale so the loop below grows each one from nothing.
                icon.transform.localScale = Vector3.zero;

                icon.SetActive(true);
            }

            var iconLocalScale = moveLineIcon[0].transform.localScale;
            for (int i = 0; i < moveLineIcon.Count; i++)
            {
                // 变大速度用总时间四分之三,变小用剩余时间
                moveLineIcon[i].transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), scaleTime * 0.75f);
                // The waits reveal the dots in sequence: 0.1275 s growing and 0.0425 s settling
                // each, so ten dots take 1.7 s.
                yield return new WaitForSeconds(scaleTime * 0.75f);
                moveLineIcon[i].transform.DOScale(Vector3.one, scaleTime * 0.25f);
                yield return new WaitForSeconds(scaleTime * 0.25f);
            }
            moveTargetIcon.transform.localPosition = pathArray[0];
            // This needs at least two path points. The x scale is mirrored when the first segment
            // runs toward smaller x.
            angle = LineMoveTool.GetVector(pathArray[1], pathArray[0]);
            moveTargetIcon.transform.eulerAngles = new Vector3(0, 0, angle);
            moveTargetIcon.transform.localScale = new Vector3(pathArray[0].x > pathArray[1].x ? -scale : scale, scale, scale);
            moveTargetIcon.SetActive(true);

            moveEndIcon.transform.localPosition = pathArray[pathArray.Count - 1];
            // The end marker mirrors when the last segment runs toward smaller x.
            moveEndIcon.transform.localScale = new Vector3(pathArray[pathArray.Count - 1].x < pathArray[pathArray.Count - 2].x ? -scale : scale, scale, scale);
            moveEndIcon.SetActive(true);
        }

        yield return null;
    }
    private void SetHandelAble(bool value)
    {
        handelAble = value;
    }

    /// <summary>
    /// Replays every stroke by feeding each path point, in screen space, to WritePointSuccess every
    /// 0.01 s. It then cleans up and scores the same way as IWriteLetter. It never calls
    /// WritePointFail, so ErrorNum keeps the value it had.
    /// </summary>
    public IEnumerator AutoWriteLetter()
    {
        WaitForSeconds wait = new WaitForSeconds(0.01f);
        int strokeIndex = 0;
        // k only counts passes. strokeIndex selects the stroke and advances after every stroke
        // except the last, so the next stroke's guides are ready before its pass starts.
        for (int k = 0; k < currentLetterItem.strokeItems.Length; k++)
        {
            paintTool.SetPaintCanvas(currentLetterItem.strokeItems[strokeIndex].paintCanvas);
            List<Vector3> pathList = currentLetterItem.strokeItems[strokeIndex].pathList;
            Vector3[] pathInScreenList = new Vector3[pathList.Count];

            for (int i = 0; i < pathInScreenList.Length; i++)
            {
                // Path points are local to root; they go to world space and then to screen pixels,
                // which is the space WritePointSuccess takes.
                Vector2 pos = root.transform.TransformPoint(pathList[i]);
                pathInScreenList[i] = camera.WorldToScreenPoint((Vector3)pos);
                int next = Mathf.Clamp(i + 1, 0, pathList.Count - 1);
                //先用获取的路径循环，点击页面，来做整个笔画的循环
                WritePointSuccess(pathInScreenList[i], new Vector3(0, 0,
                    LineMoveTool.GetVector(pathList[next], pathList[i])));
                yield return wait;
            }
            if (strokeIndex < currentLetterItem.strokeItems.Length - 1)
            {
                strokeIndex++;
                yield return InitStrokeState(currentLetterItem.strokeItems[strokeIndex]);
            }
        }
        moveParticle.Stop();
        moveTargetAnimat.Play("Idle");
        for (int i = 0; i < moveLineIcon.Count; i++)
        {
            moveLineIcon[i].transform.SetParent(catchLevel);
            moveLineIconCatch.Add(moveLineIcon[i]);
        }
        moveLineIcon.Clear();
        moveTargetIcon.SetActive(false);
        moveEndIcon.SetActive(false);
        currentLetterItem.strokeItems[strokeIndex].paintCanvas.transform.SetParent(currentLetterItem.strokeEndLevel);
        // Keeps the saved score if it lies in (start, end]; otherwise a new score is drawn. With
        // ErrorNum 5 the range is 85–94: a saved 90 is kept, while 85 or 0 is replaced.
        // UnityEngine's integer Random.Range excludes the upper bound, so a new score here is 85
        // to 93.
        var range = writeScoreHandle.GetScoreRange(currentLetterItem.ErrorNum);
        if (currentLetterItem.LastArchiveScore > range.start && currentLetterItem.LastArchiveScore <= range.end)
        {
            currentLetterItem.Score = currentLetterItem.LastArchiveScore;
        }
        else
        {
            currentLetterItem.Score = Random.Range(range.start, range.end);
        }
        yield return null;
    }

    /// <summary>
    /// Runs the interactive trace for every stroke in order. touchMax is a hit radius in pixels,
    /// taken from the target icon width, the letter scale and the screen height relative to 720.
    /// For example, a 150-wide icon at scale 1 on a 1080-high screen gives 150 / 1.5 × 1.5 = 150.
    /// </summary>
    public IEnumerator IWriteLetter(int curSubject)
    {
        int strokeIndex = 0;
        float touchMax = moveTargetIcon.GetComponent<RectTransform>().sizeDelta.x / 1.5f;
        touchMax *= currentLetterItem.transform.localScale.x;
        touchMax *= Screen.height / 720f;
        while (true)
        {
            paintTool.SetPaintCanvas(currentLetterItem.strokeItems[strokeIndex].paintCanvas);

            int targetIndex = 0;
            bool isStrokeOver = false;
            bool currentTouchSuccess = false;
            bool isWriteing = false;
            Vector3 lastMousePos = Vector3.zero;

            List<Vector3> pathList = currentLetterItem.strokeItems[strokeIndex].pathList;
            Vector3[] pathInScreenList = new Vector3[pathList.Count];
            Vector3 touchPos = Vector3.zero;

            // Screen positions are computed once per stroke, from the layout at the moment the
            // stroke starts.
            for (int i = 0; i < pathList.Count; i++)
            {
                Vector2 pos = root.transform.TransformPoint(pathList[i]);
                pathInScreenList[i] = camera.WorldToScreenPoint((Vector3)pos);
            }

            while (!isStrokeOver)
            {
                // While input is disabled, the frame is skipped and the stroke state is left
                // untouched.
                if (!handelAble)
                {
                    yield return null;
                    continue;
                }
                if (Input.GetMouseButton(0))
                {
                    // touchPos keeps its last value on frames with no press.
                    touchPos = Input.GetTouch(0).position;
                }
                if (!isWriteing)
                {//判断是否是触发第一个点
                    // A stroke starts only on a fresh press within half the hit radius of the
                    // first path point.
                    if (Input.GetMouseButtonDown(0) && Vector2.Distance(touchPos, pathInScreenList[0]) < touchMax / 2)
                    {
                        isWriteing = true;
                        WritePointSuccess(pathInScreenList[0], new Vector3(0, 0,
                            LineMoveTool.GetVector(pathList[Mathf.Clamp(targetIndex + 1, 0, pathList.Count - 1)], pathList[targetIndex])));
                        targetIndex++;

                        // targetIndex is the next point to reach. Reaching index Count−1 ends the
                        // stroke, so the final point never has to be hit; with two points,
                        // touching the start finishes the stroke at once.
                        if (targetIndex >= pathList.Count - 1)
                        {
                            isStrokeOver = true;
                            break;
                        }
                    }
                }
                else
                {
                    if (Input.GetMouseButton(0))
                    {
                        if (currentTouchSuccess)
                        {//用于解决，按下鼠标到移动末端时上一时刻没有路过点的情况，利用插值补规中间点到触点相连，防止没点上丢失点
                            Vector3 curMousePos = touchPos;
                            Vector3 dire = curMousePos - lastMousePos;
                            dire = dire.normalized;

                            // Splits the move since the last hit into 5-pixel steps, rounded. A
                            // 23-pixel move gives (int)(4.6 + 0.5) = 5 samples.
                            int cutNum = (int)((Vector3.Distance(curMousePos, lastMousePos) / 5) + 0.5f);
                            Vector3[] tempVec = new Vector3[cutNum];
                            for (int t = 0; t < cutNum; t++)
                            {
                                tempVec[t] = pathInScreenList[targetIndex] + dire * 5 * t;
                            }

                            for (int t = 0; t < tempVec.Length; t++)
                            {
                                // A sample counts only if the distance test and
                                // LineMoveTool.VectorAngle both pass. Each pass can take the next
                                // point, so a fast swipe can advance several points in one frame.
                                bool angle = LineMoveTool.VectorAngle(pathInScreenList[targetIndex] - pathInScreenList[Mathf.Clamp(targetIndex + 1, 0, pathInScreenList.Length - 1)],
                                    new Vector2(pathInScreenList[targetIndex].x, pathInScreenList[targetIndex].y), touchPos, 90);

                                if (Vector2.Distance(tempVec[t], pathInScreenList[targetIndex]) <= touchMax && angle)
                                {
                                    WritePointSuccess(touchPos, new Vector3(0, 0, LineMoveTool.GetVector(pathList[Mathf.Clamp(targetIndex + 1, 0, pathList.Count - 1)], pathList[targetIndex])));
                                    targetIndex++;

                                    if (targetIndex >= pathList.Count - 1)
                                    {
                                        isStrokeOver = true;
                                        break;
                                    }
                                }
                            }

                            // Gap filling runs only on the frame after a hit. It is switched off
                            // here and switched back on only by another hit below.
                            currentTouchSuccess = false;
                            lastMousePos = touchPos;
                        }

                        // The main per-frame test checks the touch against the current target,
                        // using the same distance and angle checks as the gap filling.
                        float dis = Vector2.Distance(touchPos, pathInScreenList[targetIndex]);
                        bool angleRes = LineMoveTool.VectorAngle(pathInScreenList[targetIndex] - pathInScreenList[Mathf.Clamp(targetIndex + 1, 0, pathInScreenList.Length - 1)],
                            new Vector2(pathInScreenList[targetIndex].x, pathInScreenList[targetIndex].y), touchPos, 90);
                        if (dis < touchMax && angleRes)
                        {
                            WritePointSuccess(touchPos, new Vector3(0, 0, LineMoveTool.GetVector(pathList[Mathf.Clamp(targetIndex + 1, 0, pathList.Count - 1)], pathList[targetIndex])));
                            targetIndex++;
                            currentTouchSuccess = true;
                            lastMousePos = touchPos;

                            if (targetIndex >= pathList.Count - 1)
                            {
                                isStrokeOver = true;
                                break;
                            }
                        }
                    }

                    // Lifting resets the stroke to its start, wipes the paint and counts one
                    // error. The continue skips the trailing yield because one was just done.
                    if (Input.GetMouseButtonUp(0))
                    {
                        isWriteing = false;
                        targetIndex = 0;
                        currentTouchSuccess = false;
                        WritePointFail(pathList[0], new Vector3(0, 0, LineMoveTool.GetVector(pathList[1], pathList[0])));
                        yield return null;
                        continue;
                    }
                    else if (Input.touchCount < 1)
                    {
                        isWriteing = false;
                        targetIndex = 0;
                        currentTouchSuccess = false;
                        WritePointFail(pathList[0], new Vector3(0, 0, LineMoveTool.GetVector(pathList[1], pathList[0])));
                    }
                }
                yield return null;
            }
            // Returns this stroke's dots to the cache and moves its painted canvas under
            // strokeEndLevel, which draws below the canvases still in progress.
            moveParticle.Stop();
            moveTargetAnimat.Play("Idle");
            for (int i = 0; i < moveLineIcon.Count; i++)
            {
                moveLineIcon[i].transform.SetParent(catchLevel);
                moveLineIconCatch.Add(moveLineIcon[i]);
            }
            moveLineIcon.Clear();
            moveTargetIcon.SetActive(false);
            moveEndIcon.SetActive(false);
            currentLetterItem.strokeItems[strokeIndex].paintCanvas.transform.SetParent(currentLetterItem.strokeEndLevel);
            if (strokeIndex >= currentLetterItem.strokeItems.Length - 1)
            {
                break;
            }
            else
            {
                strokeIndex++;
                yield return InitStrokeState(currentLetterItem.strokeItems[strokeIndex]);
            }
        }
        // Scored the same way as at the end of AutoWriteLetter.
        var range = writeScoreHandle.GetScoreRange(currentLetterItem.ErrorNum);
        if (currentLetterItem.LastArchiveScore > range.start && currentLetterItem.LastArchiveScore <= range.end)
        {
            currentLetterItem.Score = currentLetterItem.LastArchiveScore;
        }
        else
        {
            currentLetterItem.Score = Random.Range(range.start, range.end);
        }

    }

    /// <summary>
    /// Paints at the screen point and moves the target icon there, after converting it into root's
    /// local rect space through the game camera.
    /// </summary>
    private void WritePointSuccess(Vector3 touchPos, Vector3 angle)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(root.GetComponent<RectTransform>(), touchPos, camera, out Vector2 viewPos);
        paintTool.DrawPoint(touchPos);
        moveTargetIcon.transform.localPosition = viewPos;
        moveTargetIcon.transform.localEulerAngles = angle;
        moveTargetAnimat.Play("Move");
        moveParticle.Play();
    }

    /// <summary>
    /// pos is in root-local path space, unlike the screen point that WritePointSuccess takes. Each
    /// call adds one error and wipes the current stroke's paint.
    /// </summary>
    private void WritePointFail(Vector3 pos, Vector3 angle)
    {
        moveParticle.Stop();
        currentLetterItem.ErrorNum++;
        moveTargetIcon.transform.localPosition = pos;
        moveTargetIcon.transform.localEulerAngles = angle;
        paintTool.Clear();
        moveTargetAnimat.Play("Idle");
    }

    private WriteScoreHandle writeScoreHandle;

    /// <summary>
    /// Averages Score over every letter in letteDic, including letters not written in this session,
    /// using integer division. For example, 95, 88 and 70 give 253 / 3 = 84.
    /// </summary>
    public int GetStepScore()
    {
        return writeScoreHandle.GetStepScore(letteDic.Values.ToArray());
    }

    public void OnDestroy()
    {
        BroadcastManager.RemoveListener<bool>((ushort)BroadcastEvent.KEY_WRITE_LETTER_HANDELABLE, SetHandelAble);
    }

    private Camera camera;

    private class WriteScoreHandle
    {
        /// <summary>
        /// Maps error counts to score bands: 3 or fewer (negatives included) gives 95–100, 4–6
        /// gives 85–94, 7–8 gives 70–84, 9–10 gives 60–69, 11–15 gives 40–59, 16–17 gives 20–39,
        /// and anything above gives 0–19.
        /// </summary>
        public ScoreRange GetScoreRange(int errorNum)
        {
            int start = 0;
            int end = 0;
            if (errorNum <= 3)
            {
                start = 95;
                end = 100;
            }
            else if (errorNum <= 6)
            {
                start = 85;
                end = 94;
            }
            else if (errorNum <= 8)
            {
                start = 70;
                end = 84;
            }
            else if (errorNum <= 10)
            {
                start = 60;
                end = 69;
            }
            else if (errorNum <= 15)
            {
                start = 40;
                end = 59;
            }
            else if (errorNum <= 17)
            {
                start = 20;
                end = 39;
            }
            else
            {
                start = 0;
                end = 19;
            }
            return new ScoreRange(start, end);
        }

        public int GetStepScore(WriteLetterItem[] array)
        {
            // Although it is named errorNum, this sums Score values.
            int errorNum = 0;
            for (int i = 0; i < array.Length; i++)
            {
                errorNum += array[i].Score;
            }
            return errorNum / array.Length;
        }
    }
}
