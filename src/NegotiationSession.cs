using System;
using UnityEngine;

/// <summary>
/// One venue-fee haggle with at most MAX_ATTEMPTS offers. Offers at or below minUnacceptableOffer
/// are refused; offers at or above minAcceptableOffer are accepted.
/// </summary>
public class NegotiationSession
{
	public const int MAX_ATTEMPTS = 3;
	
	public int attemptsMade;
	public NegotiationAttemptStatus[] attemptStatus;
	public float currentCost;
	public bool offerAccepted;
	public float originalCost;
	
	public float lastOffer;	//current offer price, only used internally and doesn't have an external interface
	private float minUnacceptableOffer;
	private float minAcceptableOffer;
	
	public NegotiationSession(Venue venue)
	{
		// The fuller the venue is expected to be, the larger the possible reduction.
		originalCost = currentCost = venue.cost;
		
		//contribution to upper bound for minimal offer based on crowding in that town, 35% to 50%
		float maxReduction = (0.35f + UnityEngine.Random.Range(0.0f, 0.15f)) * AttendanceRatio(venue);
		
		minUnacceptableOffer = RoundOffer(currentCost * (1.0f - maxReduction));
		minAcceptableOffer = GetMinAcceptableOffer(minUnacceptableOffer, currentCost);
		
		attemptStatus = new NegotiationAttemptStatus[MAX_ATTEMPTS];
	}
	
	/// <summary>
	/// Only valid after at least one offer; before that the index is -1 and this throws.
	/// </summary>
	public NegotiationAttemptStatus LastStatus
	{
		get { return attemptStatus[attemptsMade - 1]; }
	}
	
	public void MakeOffer(float offer)
	{
		// Once the limit is reached, further calls change nothing.
		if (attemptsMade >= attemptStatus.Length)
		{
			Debug.LogWarning("Cannot make further offers in this negotiation, attempt limit reached");
			return;
		}
		
		bool attemptResult = false;
		if (offer <= minUnacceptableOffer)
		{
			//rejected
		}
		else if (offer >= minAcceptableOffer)
		{
			//accepted
			attemptResult = true;
			offerAccepted = true;
			currentCost = offer;
		}
		else
		{
			//counteroffer (not accepted, but goes into counteroffer evaluation)
			attemptResult = true;
			
			//adjust cost partway to average of the old cost and offer
			//step farther closer for larger offers, never quite closing the gap
			float howFar = Mathf.InverseLerp(minUnacceptableOffer, minAcceptableOffer, offer);
			// The clamp guarantees the cost moves between 10% and 90% of the way toward the offer.
			howFar = Mathf.Clamp(howFar, 0.1f, 0.9f);
			currentCost = RoundOffer(Mathf.Lerp(currentCost, offer, howFar));
			
			//upper and lower bounds also approach each other
			minUnacceptableOffer = offer;
			minAcceptableOffer = GetMinAcceptableOffer(minUnacceptableOffer, currentCost);
			
			//if the offer and cost are nearly identical, done
			float closeEnough = originalCost * 0.03f;
			// Example: original cost 1000 closes the deal once the window is 30 or less.
			if (minAcceptableOffer - minUnacceptableOffer <= closeEnough)
			{
				offerAccepted = true;
				currentCost = offer;
			}
		}
		
		lastOffer = offer;
		// Counteroffers are also recorded as Success; only outright refusals are Failure.
		attemptStatus[attemptsMade] = attemptResult ? NegotiationAttemptStatus.Success : NegotiationAttemptStatus.Failure;
		attemptsMade += 1;
	}
	
	private float GetMinAcceptableOffer(float minUnacceptableOffer, float currentCost)
	{
		return RoundOffer((minUnacceptableOffer + currentCost) / 2.0f);
	}
	
	private float AttendanceRatio(Venue venue)
	{
		int maxAttendance = venue.town.MaxAttendance;
		
		// apply the ticket price effect as a multiplier and generate an attendance number for those who would purchase as many tickets as possible
		
		float attendantsAfterPricesApplied = maxAttendance * FanSettings.WhoCanAffordTickets(venue.TicketPrice);
		
		int adjustedAttendance = Mathf.FloorToInt(Mathf.Min(venue.capacity, attendantsAfterPricesApplied));
		
		// Ranges from 0 to 1, since attendance is capped at capacity. A zero capacity divides by
		// zero.
		return (float)adjustedAttendance / (float)venue.capacity;
	}
	
	private float RoundOffer(float value)
	{
		float precision = 0.50f;
		int significantDigits = 2;
		
		return Mathfx.RoundSignificantFraction(value, precision, significantDigits);
	}
}
