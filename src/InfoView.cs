/*
 * Singleton popup that deactivates itself on awake and writes a given description into its text
 * label whenever a label is assigned.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class InfoView : SingletonMB<InfoView> {
    public TextMeshProUGUI PopupText;
    
    protected override void AwakeSpecific()
    {
        base.AwakeSpecific();
        SetActive(false);
    }

    void Start () {

    }

    private void Update()
    {

    }

    public void SetDescription(string description)
    {

        if (PopupText)
        {
            PopupText.text = description;
        }

    }
}
