/*
 * Runs the promotion exercise as a column-drop grid game. Each round spawns a random product that
 * the trainee can rotate or discard; PlaceNewProduct drops it into the lowest free cell of a
 * chosen column, with event handlers scoring the placement, and then spawns the next product. When
 * the grid is full or time runs out, EndRound either stops the exercise, if the bottom row is not
 * full, or pauses and clears full bottom rows one by one while shifting the rest down. After
 * clearing, the next round starts with its extra seconds, or the exercise stops once every round
 * in roundData has been played.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valrolia.Exercises.VR;
using Valrolia.Controllers;
using Valrolia.Controllers.UIData;

namespace Valrolia.Exercises.Promotion
{
    /// <summary>
    /// Sets a table example for the promotion game.
    /// X is left/right
    /// Y is top/down
    /// Z is Forwards and backwards
    /// </summary>
    public class PromotionExercise : BaseExercise
    {
        [SerializeField]
        private LocalizedString correct;

        /// <summary>
        /// One entry per round. extraSeconds is added to the timer when that round starts, and the
        /// number of entries sets the number of rounds.
        /// </summary>
        [System.Serializable]
        public class RoundData
        {
            public int extraSeconds;
        }

        [Header("Round data")]
        [SerializeField]
        private List<RoundData> roundData;

        [Header("Promotion scores")]
        [SerializeField]
        private int placementAward;
        [SerializeField]
        private int placementPenalty;


        [SerializeField]
        private int rowAward;
        [SerializeField]
        private int rowPentalty;

        /// <summary>
        /// Effect groups indexed by how many rows have been cleared in one pass; ShowScoreEffects
        /// spawns a reward at each child of the chosen group.
        /// </summary>
        [SerializeField]
        private List<GameObject> rowScoreEffectSpawnPoints;

        [Header("Promotion values")]
        [SerializeField]
        private int gridWidth;
        [SerializeField]
        private int gridHeight;
        [SerializeField]
        private float cellSize;
        [SerializeField]
        private ProductID correctID;
        /// <summary>
        /// Probability, from 0 to 1, that a spawned product is Plates instead of WhineGlasses; 0.3
        /// gives roughly three plates in ten.
        /// </summary>
        [SerializeField]
        private float percentWrong;

        [Header("Promotion objects")]
        [SerializeField]
        private List<GameObject> productPrefabs;

        [SerializeField]
        private List<Transform> dropSpawnPoints;
        [SerializeField]
        private Transform gridBottomLeftCorner;

        [SerializeField]
        private Transform initalProductSpawn;

        public Transform GridBottomLeftCorner
        {
            get { return gridBottomLeftCorner; }
        }

        private int currentRound;

        private PromotionProduct currentProduct;

        /// <summary>
        /// Indexed [column, row], with row 0 at the bottom. Each cell's localPosition steps by
        /// cellSize per column and per row, so cell [2,1] with cellSize 0.5 is at (1, 0.5, 0).
        /// </summary>
        private GridTarget[,] grid;
        /// <summary>
        /// Rebuilds an empty grid. This is needed before each run, because CleanGrid in OnEnd sets
        /// every cell to null.
        /// </summary>
        protected override void Prepare()
        {
            InitializeGrid(gridWidth, gridHeight);
        }

        protected override void OnStart()
        {
            currentRound = 0;
            StartRound();
        }

        protected override void OnPause(bool paused)
        {

        }

        /// <summary>
        /// Clears the grid before scoring. Later checks that pass override earlier ones, and 0.6
        /// and above also require every round to have been played.
        /// </summary>
        protected override void OnEnd()
        {
            CleanGrid();
            AddPoints(RemainingInterruptions * HelpCustomerCorrectReward);
            float progress = 0;

            if (CurrentScore >= 1)
            {
                progress = 0.2f;
            }
            if (CurrentScore >= 400)
            {
                progress = 0.4f;
            }
            if (CurrentScore >= 2250 && currentRound >= roundData.Count)
            {
                progress = 0.6f;
            }
            if (CurrentScore >= 3000 && currentRound >= roundData.Count)
            {
                progress = 0.8f;
            }
            if (CurrentScore >= 5000 && currentRound >= roundData.Count)
            {
                progress = 1;
                // Reaching the top band adds 500 more points after progress is chosen, and before
                // the score is saved below.
                AddPoints(500);
            }

            UIDataController.GetInstance().currentProgressData.ExerciseScoreData.Add(new ProgressData.QuizSaveAbleState(progress, CurrentScore, CurrentScore));
            ProgressData progressData = UIDataController.GetInstance().currentProgressData;
            progressData.completed = progressData.bestNormalScore >= UIDataController.GetInstance().currentDataSet.thresholdValue;

        }

        private void InitializeGrid(int _x, int _y)
        {
            grid = new GridTarget[_x, _y];
            for (int x = 0; x < _x; x++)
            {
                for (int y = 0; y < _y; y++)
                {
                    grid[x, y] = new GridTarget()
                    {
                        assignedProduct = null,
                        localPosition = new Vector3(x * cellSize, y * cellSize, 0)
                    };
                }
            }
        }

        private void CleanGrid()
        {
            for (int x = 0; x < gridWidth; x++)
            {
                for (int y = 0; y < gridHeight; y++)
                {
                    if (grid[x, y].assignedProduct)
                    {
                        Destroy(grid[x, y].assignedProduct.gameObject);
                    }

                    grid[x, y] = null;
                }
            }
        }

        private void SpawnNewProduct()
        {
            if (currentProduct != null)
            {
                Destroy(currentProduct.gameObject);
                currentProduct = null;
            }

            System.Random rand = new System.Random();
            ProductID prodID;

            if (rand.NextDouble() > percentWrong)
            {
                prodID = ProductID.WhineGlasses;
            }
            else
            {
                prodID = ProductID.Plates;
            }

            // productPrefabs is indexed by the ProductID value, so its order must match the enum.
            GameObject _product = GameObject.Instantiate(productPrefabs[(int)prodID], initalProductSpawn);
            currentProduct = _product.GetComponent<PromotionProduct>();
            // Next excludes its upper bound, so any of the length rotation values starting at 0
            // can be drawn.
            int length = System.Enum.GetNames(typeof(ProductRotationState)).Length;
            currentProduct.SetData(prodID, (ProductRotationState)rand.Next(0, length), false, this);
        }

        public void RotateCurrentProduct()
        {
            if (currentProduct == null)
            {
                return;
            }
            currentProduct.RotateProduct();
        }

        /// <summary>
        /// Replaces the held product with a fresh one; no points change here.
        /// </summary>
        public void DiscardProduct()
        {
            if (currentProduct != null)
            {
                Destroy(currentProduct.gameObject);
                currentProduct = null;
            }

            SpawnNewProduct();
        }

        /// <summary>
        /// _x is a column index into both dropSpawnPoints and grid. The product moves to that
        /// column's drop point, and the lowest free row, scanned upward from 0, becomes the target.
        /// </summary>
        public void PlaceNewProduct(int _x)
        {

            if (currentProduct == null)
            {
                Debug.LogError("currentproduct is null");
                SpawnNewProduct();
                return;
            }

            currentProduct.transform.SetParent(dropSpawnPoints[_x]);
            currentProduct.transform.localPosition = Vector3.zero;

            GridTarget target = null;

            for (int y = 0; y < gridHeight; y++)
            {
                if (grid[_x, y].assignedProduct == null)
                {
                    target = grid[_x, y];
                    break;
                }
            }

            // A full column costs nothing: the product is replaced and no round check runs.
            if (target == null)
            {
                Debug.LogWarning("This Colum is full, plz make sure that this colum becomes unselectable");
                Destroy(currentProduct.gameObject);
                SpawnNewProduct();
                return;
            }

            if (currentProduct != null)
            {
                currentProduct.PlaceObject(target, dropSpawnPoints[_x]);
                // Scoring is done by these handlers, which run when the product raises
                // PlacedCorrectly or PlacedIncorrectly.
                currentProduct.PlacedCorrectly += () =>
                {
                    Player.Instance.PlayOneShot(SuccessClip);
                    AddPoints(placementAward);
                    Player.Instance.PlayerUI.AddMessage(correct);
                };

                currentProduct.PlacedIncorrectly += (string _s) =>
                {
                    Player.Instance.PlayOneShot(FailureClip);
                    AddPoints(placementPenalty);
                    Player.Instance.PlayerUI.AddMessage(_s);
                };
            }

            // Cleared before spawning so SpawnNewProduct does not destroy the product just placed.
            currentProduct = null;
            SpawnNewProduct();

            // This check runs after the next product has spawned, so EndRound then destroys that
            // new product.
            if (IsGridFull())
            {
                EndRound();
            }
        }

        private bool IsGridFull()
        {
            int y = gridHeight;
            // Counts down from gridHeight - 1 to 0; any row with an empty cell means the grid is
            // not full.
            while (y-- > 0)
            {
                if (!IsRowFull(y))
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsRowFull(int row)
        {
            int x = gridWidth;
            while (x-- > 0)
            {
                if (grid[x, row].assignedProduct == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Running out of time ends the round the same way a full grid does.
        /// </summary>
        protected override void OnTimeOut()
        {
            EndRound();
        }

        private void StartRound()
        {
            UnmaskTime(roundData[currentRound].extraSeconds);
            SpawnNewProduct();
        }

        private void EndRound()
        {
            // Removes the held product before the grid is judged.
            Destroy(currentProduct.gameObject);
            currentProduct = null;

            // An unfilled bottom row ends the whole exercise with rowPentalty, even in an early
            // round.
            if (!IsRowFull(0))
            {
                AddPoints(rowPentalty);
                Player.Instance.PlayOneShot(FailureClip);
                StopExercise();
                return;
            }

            // Play stays paused while rows are cleared; ClearRowsAsync then either resumes or
            // stops the exercise.
            Pause();
            StartCoroutine(ClearRowsAsync());
        }

        private IEnumerator ClearRowsAsync()
        {
            int rowsCleared = 0;
            // Repeats while the shifted grid still has a full bottom row, so a completely full
            // grid of 4 rows is cleared in 4 passes, each worth rowAward.
            while (IsRowFull(0))
            {
                Player.Instance.PlayOneShot(SuccessClip);
                // rowsCleared selects the effect group, so later passes in the same clear use
                // higher groups.
                StartCoroutine(ShowScoreEffects(rowsCleared));
                AddPoints(rowAward);
                yield return ClearRowAsync();
                yield return new WaitForSeconds(0.2f);
                rowsCleared++;
            }

            Debug.LogFormat("Cleared {0} rows", rowsCleared);

            // Advances the round. With 3 entries in roundData, the third clear stops the exercise
            // instead of starting a fourth round.
            if (++currentRound >= roundData.Count)
            {
                StopExercise();
                yield break;
            }

            Resume();
            StartRound();
        }

        /// <summary>
        /// Destroys the bottom row from right to left, one product per frame, then moves each
        /// higher row down one cell, one row per frame, which leaves the top row empty.
        /// </summary>
        private IEnumerator ClearRowAsync()
        {
            for (int x = gridWidth - 1; x >= 0; x--)
            {
                Destroy(grid[x, 0].assignedProduct.gameObject);
                yield return null;
                grid[x, 0].assignedProduct = null;
            }


            for (int y = 0; y < gridHeight - 1; y++)
            {
                for (int x = gridWidth - 1; x >= 0; x--)
                {
                    PromotionProduct product = grid[x, y + 1].assignedProduct;

                    if (!product)
                    {
                        continue;
                    }

                    grid[x, y + 1].assignedProduct = null;
                    // Hands the product to the cell one row lower.
                    product.PlaceObject(grid[x, y], product.transform);
                }
                yield return null;
            }
        }

        private IEnumerator ShowScoreEffects(int row)
        {
            if (rowScoreEffectSpawnPoints.Count <= 0)
            {
                yield break;
            }

            // Clamped to the last group: with 3 groups, the fifth cleared row (index 4) uses group
            // index 2.
            row = Mathf.Min(row, rowScoreEffectSpawnPoints.Count - 1);

            foreach (Transform spawnPoint in rowScoreEffectSpawnPoints[row].transform)
            {
                // Each child waits its own random delay of up to 0.1 seconds, which staggers the
                // effects.
                yield return new WaitForSeconds(Random.value * 0.1f);

                Instantiate(RewardPrefab, spawnPoint);
            }
        }
    }

    public class ProductData
    {
        public string id;
        public bool correct;
    }

    /// <summary>
    /// One grid cell: the product occupying it, or null when the cell is free, and its position
    /// within the grid.
    /// </summary>
    public class GridTarget
    {
        public PromotionProduct assignedProduct;
        public Vector3 localPosition;
    }
}
