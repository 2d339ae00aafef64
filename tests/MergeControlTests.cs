/*
 * Checks MergeControl.DoMerge: one test pins the exact merged markup and that the template DOM is
 * left unchanged, and the other that merging without a template throws a NullReferenceException
 * with a fixed message.
 */
using System;
using System.Xml;
using CalmeMex;
using Xunit;

public class MergeControlTests
{
    static XmlDocument Load(string xml)
    {
        XmlDocument dom = new XmlDocument();
        dom.LoadXml(xml);
        return dom;
    }

    [Fact]
    public void MergeFillsTokensAndRepeatersWithoutChangingTemplate()
    {
        const string template = "<page><h1>[[name]] / [[missing]]</h1>"
            + "<ul data-repeater=\"task\"><li>[[title]]<b data-repeater=\"tag\">[[.]];</b></li></ul>"
            + "<p data-repeater=\"none\">[[name]]</p></page>";
        XmlDocument domTemplate = Load(template);
        XmlDocument domData = Load("<project><name>Alpha</name>"
            + "<task><title>T1</title><tag>a</tag><tag>b</tag></task><task><title>T2</title></task></project>");

        XmlDocument result = new MergeControl(domTemplate).DoMerge(domData.DocumentElement);

        // The second task has no tag, so its b stays empty; unknown tokens and the unmatched none
        // repeater render empty, and data-repeater attributes are dropped.
        Assert.Equal("<page><h1>Alpha / </h1><ul><li>T1<b>a;b;</b></li><li>T2<b></b></li></ul><p></p></page>",
            result.OuterXml);
        Assert.Equal(template, domTemplate.OuterXml);
    }

    [Fact]
    public void MergeWithoutTemplateThrows()
    {
        XmlElement data = Load("<project/>").DocumentElement;
        // The parameterless constructor leaves no template set.
        NullReferenceException ex = Assert.Throws<NullReferenceException>(() => new MergeControl().DoMerge(data));
        Assert.Equal("There is no Template document to merge into!", ex.Message);
    }
}
