using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Characters.FirstPerson;

/// <summary>
/// Switching weapons runs in three phases across frames: stow (isRemove), then draw (isReach), then
/// normal use. While a weapon is stowing or drawing, only its timer advances. Weapons are looked up
/// by their indexWeapon id through FindIndexWeapon, not by their position in the array.
/// </summary>
public class FirstPesonAnimator : MonoBehaviour
{
    /// <summary>
    /// Holds a weapon's indexWeapon id, not an array position. At Start, every weapon whose id
    /// differs from this value is hidden.
    /// </summary>
    private int currentIndexWeapon = 0;                         //Текущее оружие

    public Animator animator;                                   //Аниматор оружия
    public Animator hudAnimator;                                //Аниматор prefabHud
    public Animator zoomCamera;                                 //Аниматор камеры сопостовленный со зрением в оруии
    public Camera mainCamera;                                   //Основная камера моделируемая внутри оружия
    public GameObject guiHud;                                   //Элменты интерфейса очищающие видимое поле если игрок целиться из оружия
    public CharacterController characterController;             //Контроллер персонажа
    public Transform trMainCamera;                              //Transform компоанент MainCamera
    public Weapon[] weapons;                                    //Массив оружий

    private Vector3 velocity;
    private Vector3 m_Move;
    private Vector3 m_CamForward;

    //Флаг отслежящий состояние тригера
    private bool isShot;                             

    private bool isSingleShotUzi;
    private bool isSingleShotMashinegun;
    
    private bool isRemove;                                      //Флаг, сообщающий об снятии оружия
    private bool isReach;                                       //Флаг, сообщающий о доставании оружия
    public FirstPersonController firstPersonController;      //Компонент, хранящий в себе состояние Aim
    private float newSpeed;
    private float lastReachTime = 0;

    private float lastRemoveTime = 0;                           //Таймер удаления оружия
    private int indexNextWeapon = 0;                            //Следующее оружие

    public bool isRunig;                                        //Если True то игрок бежит

    public GameObject weaponPanel;

    //Метод возвращает индекс оружия
    //int indexWeapon - индекс weapons указанного оружия
    private int FindIndexWeapon(int indexWeapon)
    {
        for (int i = 0, l = weapons.Length; i < l; i++)
            if (weapons[i].indexWeapon == indexWeapon)
            {
                return i;
            }
        //Такого оружия нету в списке
        Debug.Log("err get currentIndexWeapon");
        // Every caller indexes weapons with this result directly, so an id missing from the array
        // makes the caller throw IndexOutOfRangeException.
        return -1;
    }

    //Первая отрисовка сцены
    private void Start()
    {
        // All weapons share this object's single Animator and AudioSource.
        Animator anim = GetComponent<Animator>();
        AudioSource aud = GetComponent<AudioSource>();
        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i].audioSource = aud;
            weapons[i].gunAnimator = anim;
            // Weapons with a duplicate id matching the current one stay active together.
            if (weapons[i].indexWeapon != currentIndexWeapon)
                weapons[i].SetActive(false);
        }
    }

    //Обновление сцены
    private void Update()
    {
        //Если оружие убирается
        if (isRemove)
        {
            //Отчёт времени управляет снятием оружия DeltaTime - это прошлое время с отрисовки предыдущего фрейма
            lastRemoveTime += Time.deltaTime;
            //Если время более указанного
            if (lastRemoveTime >= weapons[FindIndexWeapon(currentIndexWeapon)].removeTime)
            {
                //Обнуляем счётчик таймера
                lastRemoveTime = 0;
                // During the stow, the current weapon's Update is not called. removeTime is read
                // from the outgoing weapon, because currentIndexWeapon changes only below.
                isRemove = false;
                animator.SetBool("remove", false);
                //Отключаем текущее оружие
                weapons[FindIndexWeapon(currentIndexWeapon)].SetActive(false);
                //Переключаем ранимотор оружия
                animator.runtimeAnimatorController = weapons[FindIndexWeapon(indexNextWeapon)].runtimeAnimatorController;
                // From here on, the draw time is read from the incoming weapon, so each weapon
                // sets both its own stow time and its own draw time.
                currentIndexWeapon = indexNextWeapon;
                //Включаем новое оружие
                weapons[FindIndexWeapon(currentIndexWeapon)].SetActive(true);

                // The draw starts in the same frame the stow ends, with no idle frame between
                // them.
                isReach = true;
                animator.SetBool("reach", true);
            }
        }
        else if (isReach)
        {
            // The counter is zeroed on completion, and any overshoot is dropped. For example, with
            // reachTime 0.5 at about 60 fps, the draw lasts about 30 frames.
            lastReachTime += Time.deltaTime;
            //Если время более указанного
            if (lastReachTime >= weapons[FindIndexWeapon(currentIndexWeapon)].reachTime)
            {
                //Обнуляем счётчик таймера
                lastReachTime = 0;
                isReach = false;
                animator.SetBool("reach", false);
                // Every completed draw triggers a reload of the newly drawn weapon.
                weapons[FindIndexWeapon(currentIndexWeapon)].Reload();
            }
        }
        else
        { 
            //Обновляем текущее оружие
            weapons[FindIndexWeapon(currentIndexWeapon)].Update();
        }
    }

    /// <summary>
    /// The Vertical axis drives forward motion and the Horizontal axis drives strafing.
    /// </summary>
    private void FixedUpdate()
    {
        //Ось перемещения Horizontal смещена в отрицательную сторону если игрок движется влево, иначе в положительную
        float horizontal = CrossPlatformInputManager.GetAxis("Horizontal");
        //Ось перемещения Vertical смещена в отрицательную сторону если игрок движется назад, иначе вперёд
        float vertical = CrossPlatformInputManager.GetAxis("Vertical");

        //Если камера задана
        if (trMainCamera != null)     
        {
            //Поворачиваем MainCamera на управление перемещения
            m_CamForward = Vector3.Scale(trMainCamera.forward, new Vector3(1, 0, 1)).normalized;
            //Перемещение относительно направления камеры
            m_Move = vertical * m_CamForward + horizontal * trMainCamera.right;
        }
        else
        {
            // Without a camera, input is read along world axes.
            m_Move = vertical * Vector3.forward + horizontal * Vector3.right;
        }
        Move(m_Move);
    }

    /// <summary>
    /// Only the local forward component (z) drives the animations. Input (1,0,1) has length 1.414
    /// and is normalized to 0.707 per axis, so diagonals are not longer than straight moves. Moving
    /// forward sets the HUD speed to ahead*accuracy*100+hudRunningAccuracy. For example,
    /// 1*0.02*100+3 = 5.
    /// </summary>
    public void Move(Vector3 move)
    {
        // convert the world relative moveInput vector into a local-relative
        // turn amount and forward amount required to head in the desired
        // directiont

        //Нормализация ненулевого вектора изменения положения перемещения для того, чтобы его длину изменяли
        if (move.magnitude > 1) move.Normalize();
        //В локальное. Перевод перемещения в локальное
        move = transform.InverseTransformDirection(move);
        //Возвращает проекцию перемещения на горизонтальную плоскость
        // Removes the vertical part left after converting to local space, so camera pitch does not
        // change ahead.
        move = Vector3.ProjectOnPlane(move, Vector3.up);
        //Передаём перемещение переднее
        float ahead = move.z;

        //Если перемещения вперёд нет
        if (ahead == 0)
        {
            //Запускаем анимацию худа
            hudAnimator.SetFloat("speed", weapons[FindIndexWeapon(currentIndexWeapon)].hudAccuracy);
            //Запускаем анимацию оружия
            animator.SetFloat("speed", ahead);
        }
        else
        {
            //Если данное перемещение назад
            if (ahead < 0)
            {
                //Запускаем анимацию худа
                hudAnimator.SetFloat("speed", weapons[FindIndexWeapon(currentIndexWeapon)].hudAccuracy);
                //Запускаем анимацию оружия
                animator.SetFloat("speed", ahead);
            }
            else //Иначе идём вперёд
            {
                //Запускаем анимацию худа
                hudAnimator.SetFloat("speed", ahead * weapons[FindIndexWeapon(currentIndexWeapon)].accuracy * 100 + weapons[FindIndexWeapon(currentIndexWeapon)].hudRunningAccuracy);
                //Запускаем анимацию оружия
                animator.SetFloat("speed", ahead);
            }

        }

        // A 0.707 diagonal counts as running, while pure strafing gives ahead 0. isRunig is passed
        // to Shot.
        if (ahead >= 0.4f)
        {
            isRunig = true;
        }
        else
        {
            isRunig = false;
        }
    }

    //Возвращаем текущее объект оружия
    public Weapon GetCurrentWeapon()
    {
        return weapons[FindIndexWeapon(currentIndexWeapon)];
    }

    //Получение точки спавна патронов
    public Transform GetCurrentAmmoSpawnPoint()
    {
        return weapons[FindIndexWeapon(currentIndexWeapon)].spawnAmmoPoint;
    }

    //Возвращает состояние блокировки игрока
    private bool IsBlockWeapon()
    {
        // This gates aiming, reloading, firing and ammo pickup, but not NextWeapon.
        return isReach || isRemove ||
                weapons[FindIndexWeapon(currentIndexWeapon)].isTimeReload ||
                weapons[FindIndexWeapon(currentIndexWeapon)].isShot;
    }

    public bool CurrentWeponIsReload()
    {
        return weapons[FindIndexWeapon(currentIndexWeapon)].isTimeReload;
    }

    public bool CurrentWeaponIsShoot()
    {
        return weapons[FindIndexWeapon(currentIndexWeapon)].isShot;
    }
    public bool CurrentWeaponIsRemove()
    {
        return isRemove;
    }
    
    public bool CurrentWeaponIsReach()
    {
        return isReach;
    }

    //Клик прицеливания
    public void OnAimClick()
    {
        //Если оружие не заблокировано
        if (!IsBlockWeapon())
        {
            //Говорим что прицел активен меняя состояние флага на изменяюмую проивоположность
            firstPersonController.isAim = !firstPersonController.isAim;
            //Если игрок прицелился
            guiHud.SetActive(!firstPersonController.isAim);
            //Передаём состояние прицеливания в аниматор оружия
            animator.SetBool("iam", firstPersonController.isAim);
            
            //Если существует при этом снайпуемый/прицелиуемый оптический прицел
            if (weapons[FindIndexWeapon(currentIndexWeapon)].aimOpticalPricel)
            {
                //Включаем этот прицел по аниматору zoomCamera в следующем виде
                weapons[FindIndexWeapon(currentIndexWeapon)].aimOpticalPricel.SetActive(firstPersonController.isAim);
                // The weapon panel is hidden only for weapons with an optical sight.
                weaponPanel.SetActive(!firstPersonController.isAim);//Деактивирует панель
                // Scoped weapons use the zoomx5 parameter, and all others use iam below.
                zoomCamera.SetBool("zoomx5", firstPersonController.isAim);
            }
            else //В противном случае смотрим без прицела
            {
                zoomCamera.SetBool("iam", firstPersonController.isAim);
            }
        }
    }

    //Клик перезарядки
    public void OnReloadUPClick()
    {
        //Если оружие не заблокировано
        if (!IsBlockWeapon())
        {
            // A reload request made while blocked is dropped, not queued.
            weapons[FindIndexWeapon(currentIndexWeapon)].Reload();
        }
    }

    //Клик высрела
    public void OnShotUpClick()
    {
        //Если оружие разблокированно то производим выстрел
        if (!IsBlockWeapon())
        {
            //Если патроны есть или включена бесконечность патронов
            if (weapons[FindIndexWeapon(currentIndexWeapon)].ammo > 0 || weapons[FindIndexWeapon(currentIndexWeapon)].isInfinityAmmo)
                //Выстрел передаем информацию о движении и положении камеры
                weapons[FindIndexWeapon(currentIndexWeapon)].Shot(isRunig, mainCamera.transform.eulerAngles);
        }
    }

    //Добавление патронов
    public void AddAmmo(int indexWeapon, int ammo)
    {
        // A pickup made while blocked is ignored completely, and the ammo is not added.
        if (!IsBlockWeapon())
        {
            //Добавляем нужное оружие по индексу нужному и прибавляем патроны
            weapons[FindIndexWeapon(indexWeapon)].AddAmmo(ammo);
            isReach = false;
            isRemove = false;
            //Обнуляем глобальные переменные
            weapons[FindIndexWeapon(currentIndexWeapon)].isTimeReload = false;
            weapons[FindIndexWeapon(currentIndexWeapon)].isShot = false;
            // The switch goes to the weapon the ammo belongs to, so a pickup always plays a stow
            // and draw, even for the current weapon.
            indexNextWeapon = indexWeapon;
            //Если индекс выходит за пределы массива оружий
            if (indexNextWeapon >= weapons.Length)
            {
                //Присваиваем первый индекс всех вещей
                indexNextWeapon = 0;
            }
            //Снимаем оружие, включаем анимацию снятия
            animator.SetBool("remove", true);
            // The timers are not reset here; they are zeroed only when a phase completes.
            isRemove = true;
        }
    }
    /// <summary>
    /// This only hides the models. currentIndexWeapon and the switch flags stay as they are, so
    /// Update keeps driving the current weapon.
    /// </summary>
    public void SetNoWeapon()
    {
        foreach (Weapon weapon in weapons)
        {
            weapon.SetActive(false);
        }
    }

    //Cледующее оружие
    public void NextWeapon()
    {
        // This method is not gated by IsBlockWeapon, so it can cut into a reload, a shot or a
        // switch already in progress. If it is called mid-draw, lastReachTime keeps its partial
        // count for the next draw.
        isReach = false;
        isRemove = false;
        //Обнуляем глобальные переменные текущего оружия
        weapons[FindIndexWeapon(currentIndexWeapon)].isTimeReload = false;
        weapons[FindIndexWeapon(currentIndexWeapon)].isShot = false;
        // The next id is the current id plus one, wrapping at weapons.Length. With ids 0, 1 and 2,
        // the sequence is 2, 3, 0. This reaches every weapon only when the ids run 0..Length-1.
        indexNextWeapon = currentIndexWeapon;
        indexNextWeapon++;
        //Если индекс выходит за пределы массива оружий
        if (indexNextWeapon >= weapons.Length)
        {
            //Присваиваем первый индекс всех вещей
            indexNextWeapon = 0;
        }
        //Снимаем оружие, включаем анимацию снятия
        animator.SetBool("remove", true);
        isRemove = true;
    }
}
