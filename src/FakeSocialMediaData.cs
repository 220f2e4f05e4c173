/*
 * Supplies canned fan posts for ten reaction categories: general praise, show quality, merchandise
 * pricing, new or overplayed towns and new singles. Each category keeps its own list on the
 * component instance, and GetReactionQuotesForType maps a ReactionType to its list. Callers
 * receive the stored list, not a copy, so adding or removing entries through it changes what later
 * calls return.
 */
using System.Collections.Generic;
using UnityEngine;

#region Class Declaration

public class FakeSocialMediaData : MonoBehaviour
{
    /// <summary>
    /// Members take the implicit values 0 through 9 in declaration order. The switch below matches
    /// by value, so its case order does not have to follow this order.
    /// </summary>
    public enum ReactionType
    {
        PositiveGeneral,
        NegativeShow,
        PositiveShow,
        NegativeMerch,
        PositiveMerch,
        PositiveNewCity,
        OverplayedCity,
        PositiveNewSingle,
        NegativeNewSingle,
        NewSingleNewCity
    }

    /// <summary>
    /// Four entries. Each list is built by its field initializer for every component instance, and
    /// nothing in the class reassigns one, so none is null.
    /// </summary>
    private List<string> positiveGeneralStrings = new List<string>() {
        "I love you guys! No one rocks like you do! :)",
        "BEST. BAND. EVER.",
        "#KillerTunes #FavBand #OMG #EarCandy #DABOMB #AwesomeAlbum",
        "Easily the best band in the world. Thank you, thank you, THANK YOU!"
    };


    /// <summary>
    /// Four entries for a poorly rated show.
    /// </summary>
    private List<string> negativeShowStrings = new List<string>() {
        "Definitely not their best show. Sounds way better on the album :(",
        "My little sister could have put on a better show. #Lame #NotDiggingIt",
        "Lackluster show, man. Too bad cuz you had so much potential.",
        "Going by that performance, I don’t think they practiced enough. #TryHarder"
    };

    /// <summary>
    /// Four entries for a well rated show.
    /// </summary>
    private List<string> positiveShowStrings = new List<string>() {
        "Awesome show, guys! Can’t wait ‘til u come back!",
        "Pure bliss from start to finish. You rocked every song! #Congrats #MindMelted",
        "U sounded even better than the album! I’m telling everyone! #Fan4Life",
        "My world has been officially rocked. Thanks for the incredible show!",
    };

    /// <summary>
    /// Five entries objecting to merchandise prices; the lists do not all hold four, so code
    /// picking an entry has to use Count.
    /// </summary>
    private List<string> negativeMerchStrings = new List<string>() {
        "Loved the show but the price of your swag is outrageous! #TooExpensive",
        "I shouldn’t have to choose between paying rent and buying your t-shirt. #PricesTooHigh",
        "How much for your swag?!? That’s ridiculously expensive!",
        "If only the price of your swag was as good as your live performance… oh well :( #NotBuyingIt",
        "I don’t know who set the price of your swag, but they should get their head examined!"
    };

    /// <summary>
    /// Four entries praising merchandise prices.
    /// </summary>
    private List<string> positiveMerchStrings = new List<string>() {
        "Only thing better than ur show was the price of your swag. Thx! #LuvThePrice #Buying2",
        "Awesome band. Awesome swag. Awesome price. U guys R #Awesome",
        "Most bands charge way too much for their swag. Thanks for keeping your prices affordable!",
        "I’m wearing ur band’s t-shirt 4 the rest of my life! So good and such a great price! Thx!"
    };

    /// <summary>
    /// Four entries from people hearing the band for the first time.
    /// </summary>
    private List<string> positiveNewCityStrings = new List<string>() {
        "I just heard ur band 4 the first time. Blew me away! Can’t wait to see u live! #URock",
        "My boyfriend brought me to your show last night. First time I heard you. Definitely not the last!",
        "This might make me sound like a Hipster, but I was the first one to discover your band! And now everyone’s a fan. #HipLife #HipsterProblems",
        "Heard your single on the radio last night, and I can’t get enough. Give me more! GIVE ME MORE! #GiveMeMore"
    };

    /// <summary>
    /// Five entries for a town the band has played too often.
    /// </summary>
    private List<string> overplayedCityStrings = new List<string>() {
        "I’m so over that band. Started out good, but they’ve been tanking ever since. #WhatHappened? #Lame",
        "How can a band go from so wicked to so weak? Count me out. #EpicFail #NotAFan",
        "I was always on the fence with that band. Now I’m off it, standing firmly on the NOT A FAN side.",
        "They’re gonna have to step it up big time to earn back my respect. They lost a fan today.",
        "What happened guys? U used to rock my socks off. Not anymore. #ULostAFanToday"
    };

    /// <summary>
    /// Four entries welcoming a new single.
    /// </summary>
    private List<string> positiveNewSingleStrings = new List<string>() {
        "Have you heard their new single? MIND = BLOWN! #GroovinToIt",
        "Their new single is on the radio right now. So amazing! Turn it up! TURN IT UP!!!",
        "Totally diggin the new single. It’s on infinite repeat! #PlayItAgain",
        "New single is hot! This is what music should be. #EarCandy"
    };

    /// <summary>
    /// Five entries panning a new single.
    /// </summary>
    private List<string> negativeNewSingleStrings = new List<string>() {
        "U call that a single? Makes me scared to hear the rest of the album. #BadMusic #TryHarder",
        "Just heard ur new single. I think my ears are bleeding. #Ouch",
        "They’re great on stage, but that new single… IDK :(",
        "Their new single is like watching paint dry. Sooooo boring!",
        "Have u heard their new single? Don’t waste ur time."
    };

    /// <summary>
    /// Four entries asking the band to play the poster's town after hearing a new single.
    /// </summary>
    private List<string> newSingleNewCityStrings = new List<string>() {
        "You guys totally have to play in my hometown. I promise it’ll be a sellout! #PleasePlayHere",
        "I travelled 8 hours to see u play live and it was amazing! When are u coming to my city?",
        "If you guys want to make some serious coin, you’ve got to play my city. We love your band! #RockMyTown",
        "Your new single is all over the radio in my hometown. When are you coming to play here live? #RockOurSocksOff"
    };

    #endregion



    /// <summary>
    /// Returns the stored list itself, so an entry removed by one caller is gone for the next. A
    /// value outside the declared members, such as (ReactionType)10, reaches the default branch,
    /// which logs an error and returns null, and indexing that result throws
    /// NullReferenceException.
    /// </summary>
    public List<string> GetReactionQuotesForType(ReactionType type)
    {
        switch (type)
        {
            case ReactionType.PositiveGeneral:
                return this.positiveGeneralStrings;

            // positives
            case ReactionType.PositiveShow:
                return this.positiveShowStrings;
                
            // negatives
            case ReactionType.NegativeShow:
                return this.negativeShowStrings;
                        
            // negatives
            case ReactionType.NegativeMerch:
                return this.negativeMerchStrings;

            // positives
            case ReactionType.PositiveMerch:
                return this.positiveMerchStrings;

            case ReactionType.PositiveNewCity:
                return this.positiveNewCityStrings;

            case ReactionType.OverplayedCity:
                return this.overplayedCityStrings;

            case ReactionType.PositiveNewSingle:
                return this.positiveNewSingleStrings;

            case ReactionType.NegativeNewSingle:
                return this.negativeNewSingleStrings;

            case ReactionType.NewSingleNewCity:
                return this.newSingleNewCityStrings;

            default:
                Debug.LogError("Requested fake social media quotes for an unknown reaction type.");
                return null;
        }
    }
}
