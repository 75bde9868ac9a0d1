using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Performs section creation and adding to UI by iterating through all sections in the sections list.
/// </summary>
public class AutoVerticalLayout : MonoBehaviour {
    public tk2dUIScrollableArea scrollableArea;

    // select medium config vertical for these
    public float width;
    public float marginLeft;
    public float marginRight;
    public float marginTop;
    public float marginBottom;
    public float spacing;

    // a list of sections to add after runtime
    public List<AutoLayoutSection> sections = new List<AutoLayoutSection>();

    // Use this for initialization
    private void Start() {
    }

    // Update is called once per frame
    private void Update() {

    }

    /// <summary>
    /// Performs section creations and adding sections to the list. scrollableArea is set with the appropriate content length so the scroll is global and not based on the prefabs
    /// </summary>
    public void CreateSections() {
        // y is the running distance down from the top; sections are placed at -y, so the list
        // grows downward.
        float y = marginTop;
        for (int i = 0; i < sections.Count; i++) {
            AutoLayoutSection section = sections [i];

            // count current space up until prev item + the spacing + current margin...? i think thats it, nah also count the current item Height
            if (i > 0) {
                // Spacing goes only between sections, never before the first one.
                y += spacing;
            }
            // Each section's width is the layout width less both outer and both section margins,
            // centred after the left margins. For example, width 100, outer margins 10/10 and
            // section margins 5/5 give width 70 centred at x 50.
            y += section.marginTop;

            // initializes the bounds for the section we are about to add
            Bounds bounds = new Bounds(
                                 new Vector3((width - marginLeft - marginRight - section.marginLeft - section.marginRight) / 2f + marginLeft + section.marginLeft,
                                      -y - section.Height / 2f, 0f),
                                      new Vector3(width - marginLeft - marginRight - section.marginLeft - section.marginRight, 
                                    section.Height, section.Depth)
                             );

            // creates the section with the bounds
            section.CreateSection(this, bounds);

            // After the last section, y plus marginBottom becomes the scroll length. With no
            // sections it is marginTop + marginBottom.
            y += section.Height + section.marginBottom;
        }

        // sets the content length for the scroll
        scrollableArea.ContentLength = y + marginBottom;
    }

    /// <summary>
    /// Appends a section to the list to be create with CreateSections(), while this could be several other methods
    /// this is most readable imo.
    /// </summary>
    /// <param name="section">Section.</param>
    public void AppendSection(AutoLayoutSection section) {
        sections.Add(section);
    }

    /// <summary>
    /// Appends an empty section which is simply empty space.
    /// </summary>
    /// <param name="space">Space.</param>
    public void AppendSpace(float space) {
        // Sections are only positioned by CreateSections, so appended ones appear after the next
        // call.
        sections.Add(new EmptyLayoutSection() { height = space });
    }
}
