/*
 * Tracks one loan, either an offer or a held debt: the remaining repay amount with interest, the
 * principal, the term and the age, from which it derives a weekly minimum payment. It serializes
 * to a seven-element array and back in a fixed field order.
 */
using UnityEngine;

using MiniJSON;

using System;
using System.Collections;
using System.Collections.Generic;


public class Loan
{
    private const float loanEpsilon = 0.01f;

    private float currentValue;
    private float initialValue;

    private int termLength;

    public bool Active;
    public bool IsProposal;

    public int Age;

    public float AnnualInterestRate;

    public Loan() { }

    public Loan(float initialValue, float repayValue, int termLength, float annualInterest)
    {
        this.initialValue = initialValue;
        this.currentValue = repayValue;
        this.termLength = termLength;
        this.AnnualInterestRate = annualInterest;

    }

    #region Public Properties

    public float CurrentValue
    {
        get
        {
            return currentValue;
        }
        set
        {
            // Anything under one cent, negatives included, is stored as zero and deactivates the
            // loan; this setter never sets Active back to true.
            if (value < loanEpsilon)
            {
                value = 0f;
            }
            
            if (value == 0f)
            {
                Active = false;
            }

            currentValue = value;
        }
    }

    public float InitialValue
    {
        get { return initialValue; }
    }

    public int Term
    {
        get { return termLength; }
    }

    #endregion

    #region Static Properties

    public static Loan FromJson(object jsonObject)
    {
		var jsonData = jsonObject as IList;

        // Reads elements in the order ToJson writes them; the initializer can assign private
        // fields because it runs inside the class.
        return new Loan()
        {
            currentValue = Json.Single(jsonData[0]),
            initialValue = Json.Single(jsonData[1]),
            termLength = Json.Int32(jsonData[2]),
            Active = (bool)jsonData[3],
            IsProposal = (bool)jsonData[4],
            Age = Json.Int32(jsonData[5]),
            AnnualInterestRate = Json.Single(jsonData[6]),
        };
    }

    #endregion

    #region Public Methods
    public object ToJson()
    {
        return new object[]
		{
            currentValue,
            initialValue,
            termLength,
            Active,
            IsProposal,
            Age,
            AnnualInterestRate,
        };
    }
    #endregion

    public float MinPayment
    {
        // Spreads the balance over the weeks left: 1100 owed, a 10-week term and age 4 give 1100 /
        // 6 ≈ 183.33. From age term − 1 onward the divisor is 1, so the whole balance is due.
        get {  return currentValue / Mathf.Max(termLength - Age, 1); }
    }
}
