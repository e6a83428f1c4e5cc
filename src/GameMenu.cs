using System;
using UnityEngine;
using UnityEngine.UI;

//Меню конца игры
public class GameMenu : MonoBehaviour
{
    public static GameMenu Instance;                            //Единственное меню сцены
    public event Action OnReplaySuccess;                        //Событие повтора игры

    public GameObject endPanel;                                 //Панель конца игры
    public Text txtEnd;                                         //Текст сообщения панели
    public string winMessage = "Победа!";
    public string loseMessage = "Вы погибли";

    private void Awake()
    {
        // Set in Awake, so a second menu would replace this one.
        Instance = this;
    }

    //Конец игры: победа или поражение
    public void OnEnd(bool isWin, int argA, int argB)
    {
        txtEnd.text = isWin ? winMessage : loseMessage;
        endPanel.SetActive(true);
    }

    //Клик повтора
    public void OnReplayClick()
    {
        // Hidden before the event is raised, so a handler that calls OnEnd again leaves it shown.
        endPanel.SetActive(false);
        if (OnReplaySuccess != null)
            OnReplaySuccess();
    }
}
