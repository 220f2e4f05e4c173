/*
 * Draws the log book's cash, debt, fans and net worth histories as coloured lines, one for each
 * toggle that is switched on. Awake colours the toggles and labels and makes every toggle click
 * rebuild the whole graph. Each enable also rebuilds it, then redraws and moves the value labels
 * to the current figures.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GraphPanel : MonoBehaviour {

	public Graph GraphRenderer;
	public Color CashColor;
	public Color FansColor;
	public Color NetworthColor;
	public Color DebtColor;
	public GraphLineToggle CashToggle;
	public GraphLineToggle FansToggle;
	public GraphLineToggle DebtToggle;
	public GraphLineToggle NetworthToggle;
	public LogBookGraphDisplay GraphDisplay;

	private LogBook logBook { get { return Player.Instance.logBook; } }

	private void SetGraphData(){
		GraphRenderer.Clear();
		if(CashToggle.On){
			SetGraphData(LogBook.DataType.cash, CashColor);
		}
		if(DebtToggle.On){
			SetGraphData(LogBook.DataType.debt, DebtColor);
		}
		if(FansToggle.On){
			SetGraphData(LogBook.DataType.fans, FansColor);
		}
		if(NetworthToggle.On){
			SetGraphData(LogBook.DataType.networth, NetworthColor);
        }
        ReRenderGraph();
    }

    private void SetGraphData(LogBook.DataType dataType, Color color)
    {
        List<Vector2> data = logBook.GetData(dataType);
        // Appends the current value as one more point at x equal to the history length, e.g. three
        // logged points at x 0 to 2 put the current value at x 3.
        data.Add(new Vector2(data.Count, logBook.GetCurrentValue(dataType)));

        // if theres only the one entry then start it from the left
        if (data.Count == 1)
            data.Add(new Vector2(1,data[0].y));

        // The series name is the enum member's name, so each data type gets its own series in the
        // renderer.
        GraphRenderer.SetData(dataType.ToString(),data, color);
    }

    private void SetUpGraphButtonsAndLabels()
    {
        GraphDisplay.SetColors(CashColor, DebtColor,FansColor, NetworthColor);

        NetworthToggle.SetColor(NetworthColor);
        CashToggle.SetColor(CashColor);
        FansToggle.SetColor(FansColor);
        DebtToggle.SetColor(DebtColor);

        // SetActions gives both directions the same parameterless SetGraphData, so every click
        // clears the graph and re-adds all enabled lines.
        DebtToggle.SetActions(SetGraphData);
        NetworthToggle.SetActions(SetGraphData);
        CashToggle.SetActions(SetGraphData);
        FansToggle.SetActions(SetGraphData);
    }

    private void ReRenderGraph()
    {
        GraphRenderer.Redraw();
        GraphDisplay.UpdateMinMaxLabel();
        GraphDisplay.MoveCashLabel(logBook.GetCurrentValue(LogBook.DataType.cash), CashToggle.On);
        GraphDisplay.MoveFansLabel(logBook.GetCurrentValue(LogBook.DataType.fans), FansToggle.On);
        GraphDisplay.MoveDebtLabel(logBook.GetCurrentValue(LogBook.DataType.debt), DebtToggle.On);
        GraphDisplay.MoveNetworthLabel(logBook.GetCurrentValue(LogBook.DataType.networth), NetworthToggle.On);
        GraphDisplay.MoveX();
    }

    private void Init()
    {
        GraphRenderer.gameObject.SetActive(true);
        SetUpGraphButtonsAndLabels();
    }

    void Awake()
    {
        Init();
    }

    void OnDisable()
    {
        
    }

    void OnEnable()
    {
        SetGraphData();
    }
}
