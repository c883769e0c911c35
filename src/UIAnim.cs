/*
 * Drives DOTween animations for UI elements and reacts to Appear and Disappear messages. On an
 * object named "record(Clone)", Awake gathers its first four children and slides them in one per
 * frame. A Disappear message slides them out to the right, fades their images and texts, and then
 * destroys the object. The public methods give click feedback on buttons, texts and guides, and
 * OnDestroy removes the message registration made in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIAnim : View
{
    Vector3 clickScale;
    List<GameObject> goList;
    /// <summary>
    /// appearIndex only counts up and disappearIndex only counts down; neither is reset, so each
    /// sequence runs through the children at most once per object.
    /// </summary>
    private int appearIndex;
    private int disappearIndex;

    void Awake()
    {
        m_kMsgList = new List<string>
        {
            MessageName.Disappear,
            MessageName.Appear,
        };
        RegisterMessages(this, m_kMsgList);

        disappearIndex = 3;
        appearIndex = 0;
        // Only this object name gets the child list; the coroutines check the same name, so on
        // other objects they do nothing and never touch the null list.
        if(transform.name == "record(Clone)")
        {
            goList = new List<GameObject>();
            // Expects at least four children, since GetChild throws for a missing index.
            for (int i = 0; i < 4; i++)
            {
               GameObject obj= transform.GetChild(i).gameObject;
                goList.Add(obj);
            }
            StartCoroutine(Appear(goList));
        }
    }
	
	void Start ()
    {
        // Pressed-button scale used by BtnClickDown: 1.5 times the normal size.
        clickScale = Vector3.one * 1.5f; 
    }

    IEnumerator Appear(List<GameObject> goList)
    {
        if(transform.name=="record(Clone)")
        {
            while (appearIndex < 4)
            {
                // Slides to x = 0, keeping y, over 0.2 s; yield return 0 waits one frame, so the
                // four slides start a frame apart.
                goList[appearIndex].transform.DOLocalMove(new Vector3(0, goList[appearIndex].transform.localPosition.y, 0), 0.2f);
                appearIndex++;
                yield return 0;
            }
        }
    }

    IEnumerator Disappear(List<GameObject> goList)
    {
        if(transform.name == "record(Clone)")
        {
            while (disappearIndex > -1)
            {
               // Slides the child 1000 units right over 0.8 s while its graphics fade over 0.4 s.
               goList[disappearIndex].transform.DOLocalMove(new Vector3(1000, goList[disappearIndex].transform.localPosition.y, 0), 0.8f);

                for (int i = 0; i < goList[disappearIndex].transform.childCount; i++)
                {
                    // Child 0 holds the Images to fade, one level down; every other child must
                    // carry a Text.
                    if(i == 0)
                    {
                        for (int j = 0; j < goList[disappearIndex].transform.GetChild(0).childCount; j++)
                        {
                           goList[disappearIndex].transform.GetChild(0).GetChild(j).GetComponent<Image>().DOFade(0,0.4f);
                        }
                    }
                    else
                    {
                        goList[disappearIndex].transform.GetChild(i).GetComponent<Text>().DOFade(0, 0.4f);
                    }
                }
                disappearIndex--;
                // Children leave from the last to the first, 0.1 s apart.
                yield return new WaitForSeconds(0.1f);
            }
            if(disappearIndex < 0)
            {
                if(this.gameObject != null)
                {
                    // Destroys the object 0.1 s after the first child starts leaving, before that
                    // child's 0.8 s slide has finished.
                    DestroyImmediate(this.gameObject);
                }
            }
        }
    }

    public void BtnClickDown(GameObject go)
    {
        Button btn = go.GetComponent<Button>();
        // Disabled buttons get no scale feedback.
        if(btn.enabled)
        {
            RectTransform btnSize = btn.GetComponent<RectTransform>();
            btnSize.DOScale(clickScale, 0.2f);
        }
    }
    public void BtnClickUpAndExit(GameObject go)
    {
        Button btn = go.GetComponent<Button>();
        if(btn.enabled)
        {
            RectTransform btnSize = btn.GetComponent<RectTransform>();
            btnSize.DOScale(Vector3.one, 0.2f);
        }
    }

    public void CueClickAnim(GameObject go)
    {
        Text t = go.GetComponent<Text>();
        Color col= t.color;

        // Only a fully opaque text starts the fade, so repeated clicks during a fade are ignored.
        if(t.color.a != 1)
        {
            return;
        }

        // After the 2 s fade, the original colour is restored before hiding, so the text is opaque
        // again when it is next shown.
        t.DOFade(0, 2.0f).onComplete=delegate()
        {
            t.color = col;
            go.SetActive(false);
        };
    }

    public void GuideClickAnim(GameObject go)
    {
        // Pulses to 1.1 and back to 1, taking 0.1 s each way.
        go.transform.DOScale(1.1f, 0.1f).onComplete = delegate()
        {
            go.transform.DOScale(1, 0.1f);
        };
    }

    public override void OnMessage(IMessage kMsg)
    {
        switch (kMsg.Name)
        {
            case MessageName.Disappear:
                // goList is null on objects other than "record(Clone)"; Disappear checks the name
                // before using it.
                StartCoroutine(Disappear(goList));
                break;
            case MessageName.Appear:
                StartCoroutine(Appear(goList));
                break;
        }
    }

    void OnDestroy()
    {
        RemoveMessages(this, m_kMsgList);
    }

}
