using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Fan posts about the tour's last gig, one per reaction that gig earned, each a random quote of
/// that reaction type. The canvas stays on the stack until its close button pops it; the tour
/// goes on meanwhile, and a later gig refills the open feed instead of pushing it again.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class FakeSocialMediaFeed : MonoBehaviour {

    /// <summary>
    /// Performance ratings run 0 to 1; from half of that a show or single counts as good.
    /// </summary>
    const float goodRating = 0.5f;

    public FakeSocialMediaData socialMediaData;
    public Text PostPrefab;
    public Transform PostContainer;
    public Button CloseButton;

    private List<Text> posts = new List<Text>();

    private Canvas m_canvas;
    public Canvas canvas {
        get {
            if (m_canvas == null) {
                m_canvas = GetComponent<Canvas>();
            }
            return m_canvas;
        }
    }

    void Awake() {
        CloseButton.onClick.AddListener(Close);
    }

    public void ShowSocialMediaForTour(Tour tour) {
        posts.ForEach(x => Destroy(x.gameObject));
        posts.Clear();

        foreach (var reaction in GetReactions(tour.LastGigResult)) {
            Text post = Instantiate(PostPrefab);
            post.transform.SetParent(PostContainer, false);
            post.text = socialMediaData.GetReactionQuotesForType(reaction).GetRandom();
            posts.Add(post);
        }

        if (!gameObject.activeSelf) {
            CanvasStack.Push(canvas, false);
        }
    }

    private List<FakeSocialMediaData.ReactionType> GetReactions(GigResult result) {
        var reactions = new List<FakeSocialMediaData.ReactionType>();
        Town town = result.venue.town;
        Studio studio = Player.Instance.studio;
        Merch merch = Player.Instance.merch;

        if (result.performance >= goodRating) {
            reactions.Add(FakeSocialMediaData.ReactionType.PositiveShow);
            reactions.Add(FakeSocialMediaData.ReactionType.PositiveGeneral);
        } else {
            reactions.Add(FakeSocialMediaData.ReactionType.NegativeShow);
        }

        // Prices marked up beyond the default markups on average are too dear.
        float defaultMarkup = 0;
        merch.AvailableMerch.ForEach(x => defaultMarkup += x.defaultMarkupPercent);
        reactions.Add(merch.AverageMarkup() > defaultMarkup / merch.AvailableMerch.Count ?
            FakeSocialMediaData.ReactionType.NegativeMerch : FakeSocialMediaData.ReactionType.PositiveMerch);

        // The gig has already marked the town visited, so a first visit is a town whose only fans
        // are the ones this gig made. Fatigue not yet worn off means the band played it recently.
        if (town.FanFatigue > 0) {
            reactions.Add(FakeSocialMediaData.ReactionType.OverplayedCity);
        } else if (town.Fans == result.newFans) {
            reactions.Add(FakeSocialMediaData.ReactionType.PositiveNewCity);
        }

        if (studio.newSongRecorded) {
            if (studio.LastSinglePerformance >= goodRating) {
                reactions.Add(FakeSocialMediaData.ReactionType.PositiveNewSingle);
                // A good single is heard where the band has never played.
                if (Player.Instance.map.GameMap.Exists(x => !x.Visited)) {
                    reactions.Add(FakeSocialMediaData.ReactionType.NewSingleNewCity);
                }
            } else {
                reactions.Add(FakeSocialMediaData.ReactionType.NegativeNewSingle);
            }
        }

        return reactions;
    }

    void Close() {
        UISound.Click();
        CanvasStack.Pop();
    }
}
