/*
 * Draws flat square overlays on grid cells in three material sets (valid, invalid, neutral), plus
 * four move arrows around a group of cells, all driven by messages from the bus. Each set pools
 * inactive squares in an unused list and keeps active ones in a used list: a show message returns
 * that set's used squares to the pool (for invalid cells only when HideOld is set), grows the pool
 * on demand and moves one square per cell into the used list. The arrows are created once, placed
 * beyond the edges of the cells' bounding box, and bobbed outward by Update while shown. Clicking
 * an arrow publishes its direction on the bus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public class CellOverlayRenderComponent : MonoBehaviour
{
    /// <summary>
    /// Pool size filled at Awake for both the valid and the invalid sets; neutral squares are
    /// created only on demand.
    /// </summary>
    private const int PRE_CREATED_UNUSED_CELLS = 50;
    /// <summary>
    /// Added to each square's height (cell.Z) and used as the arrows' height.
    /// </summary>
    private const float CELL_YOFFSET = 0.03f;
    public Material InvalidCellMaterial;
    public Material ValidCellMaterial;
    public Material NeutralCellMaterial;
    public GameObject ArrowPrefab;

    // Arrow textures not baked into the prefab to make it easier find and switch them in the inspector
    public Sprite GreenArrow;
    public Sprite GreenArrowHighlighted;
    public Sprite RedArrow;
    public Sprite RedArrowHighlighted;
    /// <summary>
    /// One unit-square mesh shared by every square of all three sets.
    /// </summary>
    private Mesh _oneSquareMesh;
    /// <summary>
    /// Every square created here sits in exactly one of its set's two lists: unused squares are
    /// inactive, used ones are active.
    /// </summary>
    private List<GameObject> _unusedInvalidCells;
    private List<GameObject> _unusedValidCells;
    private List<GameObject> _unusedNeutralCells;
    private List<GameObject> _usedInvalidCells;
    private List<GameObject> _usedValidCells;
    private List<GameObject> _usedNeutralCells;
    /// <summary>
    /// Index 0 is +X, 1 is +Y, 2 is -X, 3 is -Y; ShowMoveArrows tests Direction bit (1 &lt;&lt;
    /// index), so this order decides which flag lights which arrow.
    /// </summary>
    private GameObject[] _arrows;
    private bool _showArrows;
    /// <summary>
    /// Rest positions set by ShowMoveArrows; Update adds the bobbing offset to them each frame.
    /// </summary>
    private Vector3 _negX0;
    private Vector3 _posX0;
    private Vector3 _negY0;
    private Vector3 _posY0;
    /// <summary>
    /// The smaller bounding box extent plus one, capped at MaxArrowScale.
    /// </summary>
    private float _arrowScale;
    /// <summary>
    /// Time divisor for the bobbing sine; |sin(t / 0.25)| repeats every 0.25π, about 0.785 seconds.
    /// </summary>
    private const double ArrowPeriod = 0.25;
    private const float ArrowMagnitude = 0.2f;
    private const float MaxArrowScale = 4f;

    public void Awake()
    {
        _unusedInvalidCells = new List<GameObject>();
        _usedInvalidCells = new List<GameObject>();
        _unusedValidCells = new List<GameObject>();
        _usedValidCells = new List<GameObject>();
        _unusedNeutralCells = new List<GameObject>();
        _usedNeutralCells = new List<GameObject>();
        // The mesh is built before the pool because every pooled square references it.
        CreateSquareMesh();
        CreateArrows();
        CreateUnusedValidCells(PRE_CREATED_UNUSED_CELLS);
        ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<ShowInvalidCellsMessage>(OnShowInvalidCells);
        ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<HideInvalidCellsMessage>(OnHideInvalidCells);
        ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<ShowValidCellsMessage>(OnShowValidCells);
        ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<ShowNeutralCellsMessage>(OnShowNeutralCells);
        ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<ShowMoveArrowsMessage>(OnShowMoveArrows);
    }

    /// <summary>
    /// Despite the name, each pass adds one valid and one invalid square, so a count of 50 yields
    /// 50 of each.
    /// </summary>
    private void CreateUnusedValidCells(int count)
    {
        for (int i = 0; i < count; ++i)
        {
            AddNewUnusedValidCell();
            AddNewUnusedInvalidCell();
        }
    }

    public void Update()
    {
        if (!_showArrows)
        {
            return;
        }

        // Bob distance is scale × 0.2 × |sin(t / 0.25)|, multiplied by 5 when the scale is exactly
        // 1: a scale of 3 reaches 0.6 units, a scale of 1 reaches 1.0.
        float offset = (float) ((Math.Abs(this._arrowScale - 1f) > float.Epsilon ? 1 : 5) * this._arrowScale * ArrowMagnitude * Math.Abs(Math.Sin(Time.time / ArrowPeriod)));
        // Each arrow moves away from the group along its own axis; grid Y maps to world Z, so the
        // Y arrows move back and forward.
        this.ArrowNegX.transform.localPosition = this._negX0 + Vector3.left * offset;
        this.ArrowPosX.transform.localPosition = this._posX0 + Vector3.right * offset;
        this.ArrowNegY.transform.localPosition = this._negY0 + Vector3.back * offset;
        this.ArrowPosY.transform.localPosition = this._posY0 + Vector3.forward * offset;
    }

    private void OnShowMoveArrows(ShowMoveArrowsMessage msg)
    {
        // Hiding first also stops the bobbing in Update, so an empty cell list leaves nothing
        // shown.
        this.HideMoveArrows();
        // Without this check ShowMoveArrows would build positions and scale from the int.MinValue
        // and int.MaxValue seeds.
        if (msg.Cells.Any<Cell>())
        {
            this.ShowMoveArrows(msg.Cells, msg.Directions, msg.ArrowsInvalid);
        }
    }

    private void ShowMoveArrows(IEnumerable<Cell> cells, ShowMoveArrowsMessage.Direction directions, bool showInvalid = false)
    {
        this._showArrows = true;
        int maxX = int.MinValue;
        int minX = int.MaxValue;
        int maxY = int.MinValue;
        int minY = int.MaxValue;
        foreach (Cell cell in cells)
        {
            maxX = Math.Max(cell.X, maxX);
            maxY = Math.Max(cell.Y, maxY);
            minX = Math.Min(cell.X, minX);
            minY = Math.Min(cell.Y, minY);
        }
        // Example: cells spanning X 3..5 and Y 7..7 give extents 4 and 2, so the scale is 2; wide
        // groups stop at 4.
        this._arrowScale = Math.Min(MaxArrowScale, (float) Math.Min(maxX + 2 - minX, maxY + 2 - minY));
        int flag = 1;
        for (int index = 0; index < this._arrows.Length; ++index)
        {
            // The same four arrows switch between the green and red sprite sets, so the sprites
            // are reassigned on every show.
            var image = this._arrows[index].GetComponentInChildren<Image>(true);
            image.sprite = !showInvalid ? GreenArrow : RedArrow;
            var button = this._arrows[index].GetComponentInChildren<Button>(true);
            var colors = new SpriteState();
            colors.highlightedSprite = !showInvalid ? GreenArrowHighlighted : RedArrowHighlighted;
            colors.pressedSprite = !showInvalid ? GreenArrowHighlighted : RedArrowHighlighted;
            colors.disabledSprite = !showInvalid ? GreenArrow : RedArrow;
            button.spriteState = colors;

            // Arrow i is shown only if bit i is set: East (bit 0) shows +X, South +Y, West -X and
            // North -Y.
            this._arrows[index].SetActive(((int) directions & (flag << index)) != 0);
            this._arrows[index].transform.localScale = new Vector3(this._arrowScale, this._arrowScale, this._arrowScale);
        }
        // Each X arrow sits one cell beyond its side of the box at mid depth, and each Y arrow one
        // cell beyond its end at mid width. Example: X 3..5, Y 7..7 puts the -X arrow at x 2 and
        // the +X arrow at x 7, both at z 7.5, and the Y arrows at x 4.5, z 6 and z 9.
        this._negX0 = new Vector3(minX - 1, CELL_YOFFSET, (maxY + minY) / 2f + 0.5f);
        this._posX0 = new Vector3(maxX + 2, CELL_YOFFSET, (maxY + minY) / 2f + 0.5f);
        this._negY0 = new Vector3((maxX + minX) / 2f + 0.5f, CELL_YOFFSET, minY - 1);
        this._posY0 = new Vector3((maxX + minX) / 2f + 0.5f, CELL_YOFFSET, maxY + 2);
    }

    private void HideMoveArrows()
    {
        this._showArrows = false;
        foreach (GameObject arrow in this._arrows)
        {
            arrow.SetActive(false);
        }
    }

    /// <summary>
    /// These accessors must agree with the order used in CreateArrows.
    /// </summary>
    private GameObject ArrowPosX => this._arrows[0];

    private GameObject ArrowPosY => this._arrows[1];

    private GameObject ArrowNegX => this._arrows[2];

    private GameObject ArrowNegY => this._arrows[3];

    private void CreateArrows()
    {
        // The order here fixes which Direction bit each arrow answers to.
        this._arrows = new GameObject[4];
        this._arrows[0] = this.CreateAndAttachMoveArrow("ArrowXPos", new Vector2(1f, 0.0f));
        this._arrows[1] = this.CreateAndAttachMoveArrow("ArrowYPos", new Vector2(0.0f, 1f));
        this._arrows[2] = this.CreateAndAttachMoveArrow("ArrowXNeg", new Vector2(-1f, 0.0f));
        this._arrows[3] = this.CreateAndAttachMoveArrow("ArrowYNeg", new Vector2(0.0f, -1f));
    }

    private GameObject CreateAndAttachMoveArrow(string gameObjectName, Vector2 MoveDirection)
    {
        var arrow = Instantiate(ArrowPrefab, this.transform);
        arrow.name = gameObjectName;
        arrow.transform.localScale = Vector3.one;
        var button = arrow.GetComponentInChildren<Button>();
        // Turns the button -90° about Z per unit of x: +X turns -90°, -X turns +90°, and both Y
        // arrows turn 0°.
        button.transform.Rotate(new Vector3(0.0f, 0.0f, MoveDirection.x * -90f));
        // The -Y arrow gets an extra 180° so that it points opposite to +Y.
        if (MoveDirection.y < 0f)
        {
            button.transform.Rotate(Vector3.back * 180f);
        }
        // The lambda captures MoveDirection, so each arrow publishes its own fixed direction, for
        // example (-1, 0) for the -X arrow.
        button.onClick.AddListener((() => ServiceLocator.Instance.GetService<IMessageBus>().Publish(new MoveArrowClickedMessage(this, MoveDirection))));
        arrow.SetActive(false);
        return arrow;
    }

    private void CreateSquareMesh()
    {
        // A unit square in the XZ plane at height 0.01 spanning (0,0) to (1,1), so a square placed
        // at (X, _, Y) covers grid cell X,Y exactly; the triangle order gives it an upward (+Y)
        // normal.
        this._oneSquareMesh = new Mesh
        {
            vertices = new[]
            {
                new Vector3(0.0f, 0.01f, 0.0f),
                new Vector3(1f, 0.01f, 0.0f),
                new Vector3(1f, 0.01f, 1f),
                new Vector3(0.0f, 0.01f, 1f)
            },
            triangles = new[]
            {
                2, 1, 0,
                3, 2, 0
            },
            uv = new[]
            {
                new Vector2(1f, 1f),
                new Vector2(0, 1f),
                new Vector2(0, 0),
                new Vector2(1f, 0)

            }
        };

        _oneSquareMesh.RecalculateNormals();
    }

    private GameObject CreateAndAttachInactiveGameObject(string gameObjectName,
        Material material, Mesh mesh)
    {
        var inactiveGo = new GameObject(gameObjectName);
        var renderer = inactiveGo.AddComponent<MeshRenderer>();
        var meshFilter = inactiveGo.AddComponent<MeshFilter>();
        renderer.material = material;
        meshFilter.mesh = mesh;
        inactiveGo.transform.parent = transform;
        // Squares are placed later by local position, so grid coordinates are relative to this
        // component's transform.
        inactiveGo.transform.localPosition = Vector3.zero;
        inactiveGo.SetActive(false);
        return inactiveGo;
    }

    private void OnShowValidCells(ShowValidCellsMessage msg)
    {
        ClearCells(_usedValidCells, _unusedValidCells);
        // ToList enumerates the message's cells once, so the count and the placement loop see the
        // same items; this set is always replaced, never added to.
        var cells = msg.Cells.ToList();
        if (cells.Count > 0)
        {
            ShowValidCells(cells, cells.Count);
        }
    }

    private void OnShowNeutralCells(ShowNeutralCellsMessage msg)
    {
        ClearCells(_usedNeutralCells, _unusedNeutralCells);
        var cells = msg.Cells.ToList();
        if (cells.Count > 0)
        {
            ShowNeutralCells(cells, cells.Count);
        }
    }

    private void OnShowInvalidCells(ShowInvalidCellsMessage msg)
    {
        // With HideOld false the new squares join the current ones, and a cell shown twice gets
        // two stacked squares.
        if (msg.HideOld)
        {
            ClearCells(_usedInvalidCells, _unusedInvalidCells);
        }
        var cells = msg.Cells.ToList();
        if (cells.Count > 0)
        {
            ShowInvalidCells(cells, cells.Count);
        }
    }

    private void OnHideInvalidCells(HideInvalidCellsMessage msg)
    {
        foreach (var cell in msg.Cells)
        {
            // Compares world x and z with the cell's X and Y while the squares are placed by local
            // position, so a match needs this transform to leave x and z unchanged. Cells with no
            // square are ignored, and a cell listed twice releases two stacked squares.
            var matchingCell = _usedInvalidCells.FirstOrDefault(e => e.transform.position.x == cell.X && e.transform.position.z == cell.Y);
            
            if (matchingCell != null)
            {
                matchingCell.SetActive(false);
                _usedInvalidCells.Remove(matchingCell);
                _unusedInvalidCells.Add(matchingCell);
            }
        }
    }

    /// <summary>
    /// Grows the pool to at least cellCount squares, then takes squares from the front; cellCount
    /// must match the cells enumerated. Example: with 50 pooled and 60 cells, 10 squares are added
    /// and all 60 move to the used list.
    /// </summary>
    private void ShowValidCells(IEnumerable<Cell> cells, int cellCount)
    {
        while (_unusedValidCells.Count < cellCount)
        {
            AddNewUnusedValidCell();
        }
        foreach (Cell cell in cells)
        {
            GameObject unusedCell = _unusedValidCells[0];
            _unusedValidCells.RemoveAt(0);
            _usedValidCells.Add(unusedCell);

            unusedCell.SetActive(true);
            // Grid X and Y become world X and Z, and cell.Z plus the offset lifts the square to
            // the cell's height.
            unusedCell.transform.localPosition = new Vector3(cell.X, cell.Z + CELL_YOFFSET, cell.Y);
        }
    }

    /// <summary>
    /// Same pooling as ShowValidCells, but the neutral pool starts empty.
    /// </summary>
    private void ShowNeutralCells(IEnumerable<Cell> cells, int cellCount)
    {
        while (_unusedNeutralCells.Count < cellCount)
        {
            AddNewUnusedNeutralCell();
        }
        foreach (Cell cell in cells)
        {
            GameObject unusedCell = _unusedNeutralCells[0];
            _unusedNeutralCells.RemoveAt(0);
            _usedNeutralCells.Add(unusedCell);

            unusedCell.SetActive(true);
            unusedCell.transform.localPosition = new Vector3(cell.X, cell.Z + CELL_YOFFSET, cell.Y);
        }
    }

    /// <summary>
    /// Same pooling as ShowValidCells on the invalid pool.
    /// </summary>
    private void ShowInvalidCells(IEnumerable<Cell> cells, int cellCount)
    {
        while (_unusedInvalidCells.Count < cellCount)
        {
            AddNewUnusedInvalidCell();
        }
        foreach (Cell cell in cells)
        {
            GameObject unusedCell = _unusedInvalidCells[0];
            _unusedInvalidCells.RemoveAt(0);
            _usedInvalidCells.Add(unusedCell);

            unusedCell.SetActive(true);
            unusedCell.transform.localPosition = new Vector3(cell.X, cell.Z + CELL_YOFFSET, cell.Y);
        }
    }

    private void AddNewUnusedInvalidCell()
    {
        var cell = CreateAndAttachInactiveGameObject("InvalidCell",
            InvalidCellMaterial, _oneSquareMesh);
        _unusedInvalidCells.Add(cell);
    }

    private void AddNewUnusedValidCell()
    {
        var cell = CreateAndAttachInactiveGameObject("ValidCell",
            ValidCellMaterial,
            _oneSquareMesh);
        _unusedValidCells.Add(cell);
    }

    private void AddNewUnusedNeutralCell()
    {
        var cell = CreateAndAttachInactiveGameObject("NeutralCell",
            NeutralCellMaterial,
            _oneSquareMesh);
        _unusedNeutralCells.Add(cell);
    }

    /// <summary>
    /// Returned squares are appended to the pool's end, so squares that were already idle are
    /// reused first.
    /// </summary>
    private void ClearCells(List<GameObject> usedList, List<GameObject> unusedList)
    {
        while (usedList.Count > 0)
        {
            unusedList.Add(usedList[0]);
            usedList[0].SetActive(false);
            usedList.RemoveAt(0);
        }
    }
}
