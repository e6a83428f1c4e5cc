using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This pool reuses inactive instances of goPrefab and never destroys them; releasing an object
/// means deactivating it. GetObject first drops entries that were destroyed elsewhere, then reuses
/// the first inactive one. Only when none is inactive does it instantiate a new object under
/// parentSystem. When the generator is on, one object spawns at Start and then at most one per
/// interval, and only while fewer than maxGos are active. Because new instances are created only
/// when all are active, generator spawns keep the list at or below maxGos. The timer resets every
/// interval even when the limit blocks a spawn, so with time 4 the checks happen at 4, 8 and 12
/// seconds. A freed slot can therefore wait up to 4 seconds. With spawn points enabled, the pool
/// object itself moves to the nearest point, and a null point skips that interval. Position and
/// rotation are set before SetActive, so the object is already in place when it is enabled.
/// </summary>
public class PoolGameObject : MonoBehaviour
{
    //True если генератор включён
    public bool createGenerator;
    //Префаб создаваемых объектов
    public GameObject goPrefab;
    //Родительский объект системы
    public Transform parentSystem;
    //True если массив генераторов используется на сцене
    public bool useArraySpawnerPositions;
    //Точки спавна, из которых выбирается ближайшая к персонажу
    public SpawnPointZombee arraySpawnerPositions;
    //Трансформ персонажа
    public Transform personTransform;

    //Счётчик секунд
    private float lastTime;
    
    //Интервал создания объектов секунд
    public float time = 4;

    //Общее количество создаваемых объектов
    public int maxGos = 10;

    //Список серии массива GameObject для объектов порожденных на сцене
    private List<GameObject> listGameObjects = new List<GameObject>();

    //Временный список для очистки уничтоженных объектов
    private List<GameObject> listTemp = new List<GameObject>();

    //Создание одного из объектов
    private void CreateOneFromGenerator()
    {
        //Если массив генераторов используется на сцене
        if(useArraySpawnerPositions)
        {
            //Позиция первого ближнего генератора
            Transform t = arraySpawnerPositions.GetNearestPosition(personTransform);
            //Если трансформ первого ближнего генератора не найден
            if(t == null)
            {
                //Выходим из метода ибо нету трансформа для производства действий над ним и его спавном на сцене
                return;
            }
            //Переносим позицию объекта PoolGameObject в позицию генератора
            transform.position = t.position;
        }
        //Спавним объект в текущей позиции и с текущим поворотом
        GetObject(transform.position, transform.eulerAngles, true);
    }

    //Первая отрисовка текущего класса
    private void Start()
    {
        //Если генератор включён
        if(createGenerator)
        {
            //То запускаем его
            CreateOneFromGenerator();
        }
    }

    //Обновление текущего класса
    private void Update()
    {
        //Если генератор включён
        if(createGenerator)
        {
            //Обновление таймера текущего класса
            lastTime += Time.deltaTime;
            //Если прошёл интервал создания
            if(lastTime >= time)
            {
                //То обнуляем время отрисовки
                lastTime = 0;
                //Если актуальных/созданных объектов не выше предельно максимального/предельно допустимого количества
                if (GetActiveObjecst() < maxGos)
                {
                    //То запускаем генератор
                    CreateOneFromGenerator();
                }
            }
        }
    }

    //Количество активных объектов
    int GetActiveObjecst()
    {
        //Первоначальное счётчик нашего генератора равен нулю
        int index = 0;

        //Перебираем все объекты списка
        foreach (GameObject gameObject in listGameObjects)
        {
            //Если объект активен
            if (gameObject.activeSelf)
            {
                //Увеличиваем счётчик на единицу
                index++;
            }
        }
        //Возвращаем количество активных объектов
        return index;
    }

    //Получение объекта из пула
    public GameObject GetObject()
    {
        //Объявляем и инициализируем пустой GameObject
        GameObject go = null;
        //Очищаем от предыдущих объектов списка GameObject
        listTemp.Clear();

        //Перебираем объекты списка
        foreach (GameObject tmpGo in listGameObjects)
        {
            //Если объект не уничтожен
            if (tmpGo != null)
            {
                //Добавляем блок списка
                listTemp.Add(tmpGo);
            }
        }

        //Очищаем список серии созданных объектов
        listGameObjects.Clear();

        //Для каждого объекта временного списка
        foreach (GameObject tmpGo in listTemp)
        {
            //Возвращаем объект в список пула
            listGameObjects.Add(tmpGo);
        }

        //Ищем неактивный объект в списке
        foreach (GameObject tmpGo in listGameObjects)
        {
            //Если объект неактивен
            if (!tmpGo.activeSelf)
            {
                //То присваиваем выбранному GameObject актуальное значение
                go = tmpGo;
                //Останавливаем текущее действие
                break;
            }
        }

        //Если свободный объект не найден
        if (go == null)
        {
            //Создаём объект из выбранного префаба
            go = Instantiate(goPrefab);
            //Помещаем объект в родительскую систему
            go.transform.parent = parentSystem;
            //Добавляем внутрь списка объектов
            listGameObjects.Add(go);
        }
        //Возвращаем найденный или созданный объект
        return go;
    }

    //Получение объекта из пула с установкой позиции, углов и активности
    //Transform.position свойство получения/установки позиции трансформ объекта
    //Transform.eulerAngles свойство получения/установки углов эйлера трансформ объекта
    //GameObject.SetActive свойство установки присвоения переключателя активности текущего объекта
    public GameObject GetObject(Vector3 position, Vector3 euler = default, bool state = false)
    {
        //Получаем объект из пула
        GameObject go = GetObject();
        //Установка позиции
        go.transform.position = position;
        //Установка углов эйлера
        go.transform.eulerAngles = euler;
        //Вводим тумблер включения актуализированого объекта
        go.SetActive(state);
        //Возвращаем converetObject
        return go;
    }
}
