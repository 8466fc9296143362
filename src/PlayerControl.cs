using UnityEngine;

/// <summary>
/// Drives the rider along the waypoints of the current tube block while the ship trails one block
/// behind. rotateValue is the sideways offset in the tube; the run ends once it passes ±1.9.
/// </summary>
public class PlayerControl : MonoBehaviour
{
    public GameController gc;

    public float speed;                             

    public float speedRotate;                       // скорость, с которой объект закручивается

    public bool isPressed;                          // + удерживаем нажатие на кнопку или нет

    public Transform currentTube;                   // + хранит данные о трубе

    public Transform prevTube;                      // + хранит данные о предыдущей трубе

    private int side;                               // в какую сторону вращается объект (+ 1 или - 1)

    public int idWp;

    public int idWpShip;

    public Transform plInTube;                      // полу-игрок

    public Transform plInTube2;                     // внутренняя обертка

    private Quaternion targetRotation;              // задаем угол трубы

    private float progress;

    public float nitroTimer;                        // таймер активности очков

    public float nitroTimeMax;                      // + кол-во секунд, в течении которых активны очки

    public int nitroMultiply;                       // + ожидается, умножаем на это число очки

    public float opacityTimer;                      // + если таймер активен, игрок не контактирует с препятствиями

    public float opacityTimeMax;                    // + время, в течении которого проходишь сквозь препятствия

    public bool isOpacity;                          // + проходим сквозь препятствия или нет

    public Transform ship;                          // + корабль

    [Header("WaterSlider")]
    public PlayerContainer pc;                      // + получаем данные очкого

    public float rotateValue;                       // + значение поворота игрока внутри трубы

    public bool isDead;                             // + жив или нет. Пока это выключает ввод кнопок (нажимание и отжимание)

    [Header("WaterSlider/customization")]
    public Material[] playerSkins;                  // + массив со скинами игрока

    private float beforeYAngle;                     // проверка на переход на другую ось, в которой модно формировать трубы

    void Start ()
    {
        gc = FindObjectOfType<GameController>();
        speedRotate = 200;
    }

    void Update ()
    {
        // Speed creeps up over time. At 1x it gains 0.01 per second; while the 5x boost is on it
        // gains 0.05 per second.
        speed += Time.deltaTime / 100 * nitroMultiply;

        PlayerMove();                                                                                        // движение игрока

        // если точка времени закончилась - можно проходить сквозь препятствия (возможен эффект - работа кнопки)
        if (opacityTimer <= 0)                                                                               
        {
            // если неактивна - активируем
            if (!isOpacity)
            {
                nitroMultiply = 1;
                isOpacity = true;
            }
        }
        else                                                                                                 
        {
            opacityTimer -= Time.deltaTime;                                                                  // если таймер еще активен - уменьшаем время

            // если активна - деактиируем
            if (isOpacity)                                              
            {
                isOpacity = false;
            }
        }

        // если таймер очков закончился, то...
        if (nitroTimer <= 0)
        {
            nitroMultiply = 1;

            // FOV eases back to 65 at 20 degrees/s once the boost ends, and rises toward 100 at 40
            // degrees/s while it lasts. The last frame can overshoot either bound by one step.
            if (Camera.main.fieldOfView > 65)
            {
                Camera.main.fieldOfView -= Time.deltaTime * 20;
            }
        }
        else // если таймер активен, плавно увеличиваем FOV камеры и ставим множитель
        {
            if (Camera.main.fieldOfView < 100)
            {
                Camera.main.fieldOfView += Time.deltaTime * 40;
            }

            // Reapplied every frame while the timer runs; the expired branch resets it to 1 every
            // frame.
            nitroMultiply = 5;
            nitroTimer -= Time.deltaTime;                                                                    // уменьшаем время действия
        }

        // если нажали на какую-то кнопку
        if (Input.GetKey(KeyCode.D))
        {
            _Rotate(1);
        }
        // если отпустили
        if (Input.GetKeyUp(KeyCode.D))
        {
            _RotateStop();
        }

        if (Input.GetKey(KeyCode.A))
        {
            _Rotate(-1);
        }

        if (Input.GetKeyUp(KeyCode.A))
        {
            _RotateStop();
        }
    }

    void PlayerMove()
    {
        progress += Time.deltaTime * speed * nitroMultiply;

        // Only whole units of progress reach the score, and any fraction is dropped on reset. With
        // speed 10, 1x and 0.016 s frames, progress gains 0.16 a frame, so after 7 frames (1.12)
        // score gets +1 and the 0.12 is lost.
        gc.score += (int)progress;

        if (progress >= 1)
        {
            progress = 0;
        }

        // A waypoint counts as reached within 0.05 units. After the last one the rider switches to
        // nextBlock, so that block must exist before the end is reached.
        if (Vector3.Distance(transform.position, currentTube.GetComponent<EndBlock>().wayPoints[idWp].position) < 0.05f)
        {
            if (idWp < currentTube.GetComponent<EndBlock>().wayPoints.Length - 1)
            {
                idWp++;
            }
            else
            {
                currentTube = currentTube.GetComponent<EndBlock>().nextBlock.transform;
                idWp = 0;
            }
        }
        else
        {
            targetRotation = Quaternion.LookRotation(currentTube.GetComponent<EndBlock>().wayPoints[idWp].position - transform.position);

            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, speed / 8 * Time.deltaTime);

            transform.position = Vector3.MoveTowards(
                transform.position,
                currentTube.GetComponent<EndBlock>().wayPoints[idWp].position,
                speed * Time.deltaTime
                );
        }

        //-------------
        // поворот ( корабля )
        //-------------
        float yAxis = transform.rotation.y;
        // Frame-to-frame change of the quaternion's y component, used as the turn amount that
        // pushes the rider sideways.
        float sub = beforeYAngle - yAxis;

        // The ship uses a 10-unit reach radius on the previous tube's waypoints, so it cuts
        // corners instead of hitting each point.
        if (Vector3.Distance(ship.position, prevTube.GetComponent<EndBlock>().wayPoints[idWpShip].position) < 10f)
        {
            if (idWpShip < prevTube.GetComponent<EndBlock>().wayPoints.Length - 1)
            {
                idWpShip++;
            }
            else
            {
                prevTube = prevTube.GetComponent<EndBlock>().nextBlock.transform;
                idWpShip = 0;
            }
        }
        else
        {
            Quaternion shipTargetRotation = Quaternion.LookRotation(prevTube.GetComponent<EndBlock>().wayPoints[idWpShip].position - ship.position);

            ship.rotation = Quaternion.Slerp(ship.rotation, shipTargetRotation, speed / 8 * Time.deltaTime);

            transform.position = Vector3.MoveTowards(
                transform.position,
                currentTube.GetComponent<EndBlock>().wayPoints[idWp].position,
                speed * Time.deltaTime
                );
        }

        // Headings past 180 degrees flip the sign so the same turn pushes outward on both sides.
        if (transform.rotation.eulerAngles.y % 360 > 180) { sub *= -1; }                                                  //если в значениях через минут

        // Combined factor is 137.5, so a y change of 0.001 in a 0.016 s frame adds about 0.0022.
        rotateValue += sub * 5.5f * Time.deltaTime * 25f;

        CheckRotation();

        if (GameController.Instance.isSpeedActive)
        {
            // Mathf.Sign(0) is 1, so a centred rider is pushed to the positive side by 0.03 per
            // frame.
            rotateValue += Mathf.Sign(rotateValue) * 0.030f;
        }

        beforeYAngle = transform.rotation.y;

        // движение игрока в трубе
     
        // Places the rider on an ellipse whose bottom is 0. At rotateValue 1.9: x ≈ 1.42, y ≈
        // 0.16.
        Vector3 pos = new Vector3(Mathf.Sin(rotateValue) * 1.5f, -Mathf.Cos(rotateValue) * 0.5f, 0);

        plInTube.transform.localPosition = pos;

        // Snaps tiny offsets to centre so the position does not jitter around zero.
        if (Mathf.Abs(rotateValue) < 0.01f) { rotateValue = 0; }

        // Tilt is 20 degrees per unit, up to about 38 degrees at the 1.9 limit.
        plInTube2.transform.localRotation = Quaternion.Euler(0, 0, rotateValue * 20f);

        if (isPressed)
        {
            // A held key alone moves 3.15 per second, so it takes about 0.6 s to go from centre to
            // the limit.
            rotateValue += side * 3.15f * Time.deltaTime;
            CheckRotation();

            // speedRotate is capped at 450 except in gameMode 2, where it grows uncapped and four
            // times faster.
            if (gc.gameMode != 2)
            {
                if (speedRotate < 450)
                {
                    speedRotate += Time.deltaTime * speed * 10f * nitroMultiply;                            //если сложность не определена, так себе
                }
            }
            else
            {
                speedRotate += Time.deltaTime * speed * 40f * nitroMultiply;                                //если сложность не определена, куда более мясо
            }
        }
    }

    /// <summary>
    /// Recentres the rider but keeps its current tilt.
    /// </summary>
    public void UpdatePosition()
    {
        plInTube.transform.localPosition = Vector3.zero;
        plInTube2.transform.localRotation = Quaternion.Euler(0, 0, rotateValue * 20f);
    }

    public void CheckRotation()
    {
        if (Mathf.Abs(rotateValue) > 1.9f)
        {
            // The argument's magnitude is above 1 and its sign tells which side was overshot.
            GameController.Instance.EndGame(rotateValue / 1.9f);
        }
    }

    public void _Rotate(int id)
    {
        // Presses are ignored after death; release still resets.
        if (!isDead)
        {
            side = id;
            isPressed = true;
        }
    }

    public void _RotateStop()
    {
        // Same value as in Start. Releasing either key stops the turn, even if the other key is
        // still held.
        speedRotate = 200;
        isPressed = false;
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.CompareTag("endTube"))
        {
            // The next block is spawned before the one behind is destroyed.
            gc.SpawnBlock();
            Destroy(coll.transform.parent.GetComponent<EndBlock>().previousBlock);
        }
    }
}
