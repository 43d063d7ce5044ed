/*
 * Builds each new round of the board and scrolls it into place. Create resets speed and the
 * physics step, then either restores a saved board from PlayerPrefs or generates rows: per row,
 * countdown fields decide whether a bonus ball, square, triangle or coin joins a random number of
 * circles, and each shape gets a random x clear of existing shapes. It then tweens the environment
 * by the rows' height, saves counters and re-enables input once that ends, spawns a ball and calls
 * create_next. Reset reloads the counters and environment position from the save, and OnGame
 * triggers Create.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using DG.Tweening;

using Telretor.Application.Entities;

namespace Telretor.Application
{
    public class Generator : Entities.Entity
    {
        public enum Type
        {
            NONE,
            EMPTY,
            BALL,
            TRIANGLE,
            SQUARE,
            CIRCLE,
            COIN
        }

        /// <summary>
        /// Sizes and gaps set both the spawn x range and the overlap test; one row step is
        /// shapeHeight + shapeSpaceY.
        /// </summary>
        [Header("Generator settings")] public int shapeWidth;
        public int shapeHeight;
        public int shapeSpaceX;
        public int shapeSpaceY;
        /// <summary>
        /// Index 1 uses startHorizontalCount rows, later calls a random count between min and max;
        /// the vertical bounds set how many circles a row gets.
        /// </summary>
        public int startHorizontalCount;
        public int minHorizontalCount;
        public int maxHorizontalCount;
        public int minVerticalCount;
        public int maxVerticalCount;
        [HideInInspector]
        public int Index;

        /// <summary>
        /// Row countdowns: when one reaches zero or below, that row gets the matching special and
        /// the counter is refilled.
        /// </summary>
        public int squaresCounter;
        public int trianglesCounter;
        public int bonusCounter;
        public int coinsCounter;

        /// <summary>
        /// BBC counts bonus balls handed out and picks the next bonus interval; R counts down rows
        /// and, when it runs out, is refilled from the save while VR is incremented.
        /// </summary>
        public int BBC;
        public int R;
        public int VR;

        public override void OnMenu()
        {

        }

        public override void OnGame()
        {
            Create();
        }

        public override void OnFinish()
        {

        }

        /// <summary>
        /// Copies the saved generator state back in and snaps the environment to its saved y
        /// without a tween, so the next Create continues from the save.
        /// </summary>
        public override void Reset()
        {
            Index = controller.save.parameters.index;
            squaresCounter = controller.save.parameters.squaresCounter;
            trianglesCounter = controller.save.parameters.trianglesCounter;
            bonusCounter = controller.save.parameters.bonusCounter;
            coinsCounter = controller.save.parameters.coinsCounter;

            BBC = controller.save.parameters.BBC;
            R = controller.save.parameters.R;
            VR = controller.save.parameters.VR;

            //控制底部移动 
            controller.environment.StopTweens();
            controller.environment.SetPosition(0, controller.save.parameters.position);
        }

        public void Create()
        {
            controller.HideEliminate();

            controller.StopTween("tween.speed");
            controller.screens.game.HideSpeed();
            controller.counter.values.free = 0; 

            // Time scale returns to 1 and the fixed step to 1/120 s once the speed tween is
            // stopped.
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.008333334f;

            // A set state flag means a board was stored; it is rebuilt from PlayerPrefs instead of
            // generating new rows.
            if (!controller.save.parameters.state)
            {
                int generateVerticalStep = shapeHeight + shapeSpaceY;

                int count = Index == 1 ? startHorizontalCount : Telretor.Math.Random(minHorizontalCount, maxHorizontalCount);

                for (int j = 0; j < count; j++)
                {
                    // On a Create that starts with Index 1 the third row stays empty and does not
                    // advance the countdowns.
                    if (Index == 1 && j == 2) continue;

                    List<Type> types = new List<Type>();

                    // The flags below record which countdowns ran out before the refills overwrite
                    // them.
                    squaresCounter--;
                    trianglesCounter--;
                    bonusCounter--;
                    coinsCounter--;

                    int bonusBall = bonusCounter <= 0 ? 1 : 0;
                    int bonusCoin = coinsCounter <= 0 ? 1 : 0;

                    int squaresCount = squaresCounter <= 0 ? 1 : 0;
                    int trianglesCount = trianglesCounter <= 0 ? 1 : 0;

                    // With squaresCounter at 1, the row takes it to 0, flags a square, refills it
                    // to 2 and then adds 3 below, so it next fires 5 rows later.
                    if (squaresCounter <= 0) squaresCounter = 2;
                    if (trianglesCounter <= 0) trianglesCounter = 3;
                    if (coinsCounter <= 0) coinsCounter = 10;

                    if (bonusCounter <= 0)
                    {
                        BBC++;
                        // BBC is incremented first, so with BBC starting at 0 the first bonus sets
                        // an interval of 6 rows and every later one 8.
                        if (BBC < 2) bonusCounter = 6; else bonusCounter = 8;
                    }
                    // The test sees the value before the decrement: with R at 2 the rows go 2 to
                    // 1, 1 to 0, then the third row fires and refills.
                    if (R-- <= 0)
                    {
                        R = controller.save.parameters.R;
                        VR++;
                    }
                    // Each special also delays the other; if both fire in one row, squares end at
                    // 2+3+2 = 7 and triangles at 3+2+3 = 8.
                    if (squaresCount > 0)
                    {
                        trianglesCounter = trianglesCounter + 2;
                        squaresCounter = squaresCounter + 3;
                    }
                    if (trianglesCount > 0)
                    {
                        squaresCounter = squaresCounter + 2;
                        trianglesCounter = trianglesCounter + 3;
                    }
                    // A bonus ball excludes square, triangle and coin; otherwise a square excludes
                    // a triangle. Counters were already refilled, so suppressed specials are
                    // skipped, not deferred.
                    if (bonusBall > 0)
                    {
                        squaresCount = 0;
                        trianglesCount = 0;
                        bonusCoin = 0;
                    }
                    else if (squaresCount > 0)
                    {
                        trianglesCount = 0;
                    }

                    int shapesCount = Telretor.Math.Random(minVerticalCount, maxVerticalCount);


                    for (int i = 0; i < bonusBall; i++) types.Add(Type.BALL);
                    for (int i = 0; i < squaresCount; i++) types.Add(Type.SQUARE);
                    for (int i = 0; i < trianglesCount; i++) types.Add(Type.TRIANGLE);
                    for (int i = 0; i < bonusCoin; i++) types.Add(Type.COIN);
                    for (int i = 0; i < shapesCount; i++) types.Add(Type.CIRCLE);
                    foreach (Type type in types)
                    {
                        float x = 0;
                        // All shapes of row j share this y: half the screen height down, offset by
                        // the environment's y and j row steps, then raised by 190.
                        float y = -controller.GetHeight() / 2f - controller.environment.GetPositionY() - generateVerticalStep * j + 40 + 150;
                        //在第1行生成150个高度
                        bool isClear = false;
                        int tryCounter = 10;

                        // Only x is re-rolled; after 10 clashing tries the shape is dropped, so a
                        // row can hold fewer shapes than planned.
                        while (!isClear && tryCounter > 0)
                        {
                            tryCounter--;

                            switch (type)
                            {
                                case Type.COIN:
                                    {
                                        // With even odds the coin goes left of -100 or right of
                                        // 100, inset from the bounds like other shapes.
                                        x = Telretor.Math.Probably(50) ? Telretor.Math.Random(controller.GetBoundsMin().x + shapeWidth / 2 + shapeSpaceX / 2, -100) : Telretor.Math.Random(100, controller.GetBoundsMax().x - shapeWidth / 2 - shapeSpaceX / 2);
                                    }
                                    break;
                                default:
                                    {
                                        // The range is inset by half a shape and half a gap from
                                        // each side bound.
                                        x = Telretor.Math.Random(controller.GetBoundsMin().x + shapeWidth / 2 + shapeSpaceX / 2, controller.GetBoundsMax().x - shapeWidth / 2 - shapeSpaceX / 2);
                                    }
                                    break;
                            }

                            isClear = true;

                            foreach (Pool pool in controller.elements.GetShapes())
                                foreach (Node element in pool.GetElements())
                                {
                                    // Only elements whose create state is set count as obstacles.
                                    if (element.states.create)
                                    {
                                        //位置不能冲突
                                        if (y < element.GetPositionY() + shapeHeight / 2 + shapeSpaceY / 2 && y > element.GetPositionY() - shapeHeight / 2 - shapeSpaceY / 2)
                                            if (x > element.GetPositionX() - shapeWidth - shapeSpaceX && x < element.GetPositionX() + shapeWidth + shapeSpaceX)
                                            {
                                                // First clash: y within half a row step of the
                                                // element and x within a full shape width plus gap.
                                                isClear = false;
                                            }
                                        // Second clash: a narrower column of 50 either side but a
                                        // taller band of two shape heights each way.
                                        if (x > element.GetPositionX() - 50 && x < element.GetPositionX() + 50 &&
                                            y < element.GetPositionY() + shapeHeight * 2 && y > element.GetPositionY() - shapeHeight * 2)
                                        {
                                            isClear = false;
                                        }
                                    }
                                }
                        }

                        if (isClear)
                        {
                            switch (type)
                            {
                                case Type.CIRCLE:
                                    {
                                        // The pool returns a base element, cast to the concrete
                                        // type to position it.
                                        Circle circle = (Circle)controller.elements.circle.Create();
                                        circle.SetPosition(x, y);
                                    }
                                    break;
                                case Type.SQUARE:
                                    {
                                        Square square = (Square)controller.elements.square.Create();
                                        square.SetPosition(x, y);
                                    }
                                    break;
                                case Type.TRIANGLE:
                                    {
                                        Triangle triangle = (Triangle)controller.elements.triangle.Create();
                                        triangle.SetPosition(x, y);
                                    }
                                    break;
                                case Type.BALL:
                                    {
                                        BonusBall ball = (BonusBall)controller.elements.bonusBall.Create();
                                        ball.SetPosition(x, y);
                                    }
                                    break;
                                case Type.COIN:
                                    {
                                        Coin coin = (Coin)controller.elements.coin.Create();
                                        // Coins sit 10 above the row's y.
                                        coin.SetPosition(x, y + 10);
                                    }
                                    break;
                            }
                        }
                    }
                }

                // Moves the environment by one row step per row over 0.2 s each, counting the
                // empty first-level row; for example 5 rows with a step of 120 move 600 over 1 s.
                // Saving and enabling input wait for the finish callback.
                controller.environment.Sequence(controller.environment.MoveBy(0.2f * count, 0, generateVerticalStep * count).SetEase(Ease.OutSine), controller.environment.Finish(() =>
                {
                    controller.counter.Save();

                    // Input is re-enabled only if the controller is still in GAME state when the
                    // move ends.
                    switch (controller.state)
                    {
                        case Controller.State.GAME:
                            controller.control.SetInteractions(true);
                            break;
                    }
                }));
            }
            else
            {
                // Clearing the flag first makes the next Create generate normally; input is
                // enabled at once since no scroll runs.
                controller.save.parameters.state = false;
                controller.control.SetInteractions(true);
                controller.save.Read((Save.Element element, int index) =>
                {
                    Entities.Shape shape = (Entities.Shape)element.elements.Create();
                    // Each saved shape's keys are element.key formatted with its index, followed
                    // by x, y or value.
                    shape.SetPositionX(PlayerPrefs.GetInt(String.Format(element.key, index) + "x"));
                    shape.SetPositionY(PlayerPrefs.GetInt(String.Format(element.key, index) + "y"));

                    shape.SetValue(PlayerPrefs.GetInt(String.Format(element.key, index) + "value"));
                    shape.UpdateState();
                });
            }

            // Both paths end by creating a ball with simulation off.
            controller.elements.ball.Create().SetSimulate(false);

            controller.counter.UpdateData(controller.counter.values.balls);
            controller.counter.texts.balls.Sequence(controller.counter.texts.balls.Fade(0, 1));

            // Incremented after generation, so the Index 1 rules apply only to a Create that
            // starts at 1.
            Index++;

            create_next();
        }


        /// <summary>
        /// Calls the static create_next method on the Java class after every Create.
        /// </summary>
        public void create_next()
        {
            using AndroidJavaObject jo = new AndroidJavaObject("com.unity3d.player.z");
            jo.CallStatic("create_next");
        }
    }
}
