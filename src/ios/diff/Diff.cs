/*
 * Compares a master XML subtree against a device XML subtree and returns a freshly built XML
 * fragment whose elements carry match, master, order and part attributes describing the result.
 * Each public comparison takes the first node from each iterator. It creates its own XmlDocument
 * with a root element named after the master node, appends annotated copies under that root, and
 * returns an iterator over the new nodes. The sibling-based comparisons first turn the master into
 * condition groups with ReadSiblingConditions. They then render those groups as XPath boolean
 * expressions through MakeXPathCondition or MakeXPathCondition2, which quote values with
 * XPathLiteral. Array comparisons pass every value through TupleCreate so that keyboard short
 * names are normalized before any equality test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace jp.co.belnoria.ios.diff
{
  /// <summary>
  /// All members are static and no state is kept between calls. Each comparison owns the
  /// XmlDocument it builds, so repeated or concurrent calls do not share output nodes.
  /// </summary>
  public class Diff
  {
    /**
     * 順序を問わない配列の比較
     */
    public static XPathNodeIterator ArrayCheck(XPathNodeIterator master, XPathNodeIterator device)
    {
      // The result document starts empty; after the root element named after the master node is
      // appended, nav is moved onto it so every later AppendChild lands under that root.
      XmlDocument doc = new XmlDocument();
      XPathNavigator nav = doc.CreateNavigator();
      // Only the first node of each iterator is compared; any further nodes the iterators hold are
      // ignored.
      master.MoveNext();
      XPathNavigator masterNode = master.Current;
      string nodeName = masterNode.Name;
      nav.AppendChildElement("", nodeName, "", null);
      nav.MoveToChild(nodeName, "");

      var masterItems = new List<Tuple<string, string>>();
      // Values go through TupleCreate, so under AppleKeyboards a short device value such as en_US
      // compares equal to its long master form, and the emitted text is the normalized form.
      foreach (XPathNavigator child in (XPathNodeIterator)masterNode.Evaluate("*"))
      {
        masterItems.Add(TupleCreate(child.Name, child.Value, nodeName));
      }

      device.MoveNext();
      XPathNavigator deviceNode = device.Current;
      var deviceItems = new List<Tuple<string, string>>();
      foreach (XPathNavigator child in (XPathNodeIterator)deviceNode.Evaluate("*"))
      {
        deviceItems.Add(TupleCreate(child.Name, child.Value, nodeName));
      }

      // Tuple equality compares both name and value, and these set operations drop duplicates. For
      // example, master [a=1, a=2] and device [a=2, a=3] give all = [a=2, a=3, a=1], extra = [a=3]
      // and short = [a=1]; device order comes first in the output.
      var allItems = deviceItems.Union(masterItems).ToList();
      var extraItems = deviceItems.Except(masterItems).ToList();
      var shortItems = masterItems.Except(deviceItems).ToList();

      foreach (var item in allItems)
      {
        // Items only on the device side are tagged extra and keep their value as text. Items only
        // in master are tagged short. Items in both are tagged true with the value repeated in
        // master.
        if (extraItems.Any(n => n.Equals(item)))
        {
          var element = new XElement(item.Item1, item.Item2);
          element.SetAttributeValue("match", "extra");
          element.SetAttributeValue("order", false);
          nav.AppendChild(element.CreateNavigator());
        }
        else if (shortItems.Any(n => n.Equals(item)))
        {
          // A short item has no device value, so the element is left empty and the expected value
          // appears only in the master attribute.
          var element = new XElement(item.Item1);
          element.SetAttributeValue("match", "short");
          element.SetAttributeValue("master", item.Item2);
          element.SetAttributeValue("order", false);
          nav.AppendChild(element.CreateNavigator());
        }
        else
        {
          var element = new XElement(item.Item1, item.Item2);
          element.SetAttributeValue("match", "true");
          element.SetAttributeValue("master", item.Item2);
          element.SetAttributeValue("order", false);
          nav.AppendChild(element.CreateNavigator());
        }
      }
      // The iterator covers the children of the new root, not the root itself.
      return nav.Select("./*");
    }

    /**
     * 順序を考慮した配列の比較
     */
    public static XPathNodeIterator ArrayCheckOrder(XPathNodeIterator master, XPathNodeIterator device)
    {
      XmlDocument doc = new XmlDocument();
      XPathNavigator nav = doc.CreateNavigator();
      master.MoveNext();
      XPathNavigator masterNode = master.Current;
      string nodeName = masterNode.Name;
      nav.AppendChildElement("", nodeName, "", null);
      nav.MoveToChild(nodeName, "");

      var masterItems = new List<Tuple<string, string>>();
      foreach (XPathNavigator child in (XPathNodeIterator)masterNode.Evaluate("*"))
      {
        masterItems.Add(TupleCreate(child.Name, child.Value, nodeName));
      }

      device.MoveNext();
      XPathNavigator deviceNode = device.Current;
      var deviceItems = new List<Tuple<string, string>>();
      foreach (XPathNavigator child in (XPathNodeIterator)deviceNode.Evaluate("*"))
      {
        deviceItems.Add(TupleCreate(child.Name, child.Value, nodeName));
      }

      // Pairs items by index. For example, master [x, y, z] and device [x, q] give x with match
      // true, then q with match false and master y, then an empty element with master z and match
      // false.
      if (deviceItems.Count >= masterItems.Count)
      {
        int i = 0;
        for (; i < masterItems.Count; i++)
        {
          var deviceItem = deviceItems[i];
          var element = new XElement(deviceItem.Item1, deviceItem.Item2);
          var masterItem = masterItems[i];
          // Equality covers the element name as well as the normalized value, so a differently
          // named element at the same index is a mismatch even with the same text.
          if (deviceItem.Equals(masterItem))
          {
            element.SetAttributeValue("match", "true");
          }
          else
          {
            element.SetAttributeValue("match", "false");
          }
          element.SetAttributeValue("master", masterItem.Item2);
          element.SetAttributeValue("order", true);
          nav.AppendChild(element.CreateNavigator());
        }
        // Device items past the end of master have no counterpart, so they get match false and no
        // master attribute.
        for (; i < deviceItems.Count; i++)
        {
          var deviceItem = deviceItems[i];
          var element = new XElement(deviceItem.Item1, deviceItem.Item2);
          element.SetAttributeValue("match", "false");
          element.SetAttributeValue("order", true);
          nav.AppendChild(element.CreateNavigator());
        }
      }
      else
      {
        int i = 0;
        for (; i < deviceItems.Count; i++)
        {
          var deviceItem = deviceItems[i];
          var element = new XElement(deviceItem.Item1, deviceItem.Item2);
          var masterItem = masterItems[i];
          if (deviceItem.Equals(masterItem))
          {
            element.SetAttributeValue("match", "true");
          }
          else
          {
            element.SetAttributeValue("match", "false");
          }
          element.SetAttributeValue("master", masterItem.Item2);
          element.SetAttributeValue("order", true);
          nav.AppendChild(element.CreateNavigator());
        }
        // Master items past the end of the device list are emitted with empty text, so the missing
        // value shows only in the master attribute.
        for (; i < masterItems.Count; i++)
        {
          var masterItem = masterItems[i];
          var element = new XElement(masterItem.Item1, "");
          element.SetAttributeValue("match", "false");
          element.SetAttributeValue("master", masterItem.Item2);
          element.SetAttributeValue("order", true);
          nav.AppendChild(element.CreateNavigator());
        }
      }
      return nav.Select("./*");
    }

    /**
     * トリプルクリック設定の比較
     */
    public static XPathNodeIterator TripleClickCheck(XPathNodeIterator master, XPathNodeIterator device)
    {
      XmlDocument doc = new XmlDocument();
      XPathNavigator nav = doc.CreateNavigator();
      master.MoveNext();
      XPathNavigator masterNode = master.Current;
      string nodeName = masterNode.Name;
      nav.AppendChildElement("", nodeName, "", null);
      nav.MoveToChild(nodeName, "");

      var masterItems = new List<Tuple<string, string>>();
      foreach (XPathNavigator child in (XPathNodeIterator)masterNode.Evaluate("*"))
      {
        masterItems.Add(TupleCreate(child.Name, child.Value, nodeName));
      }
      // If any master value is exactly 5, the whole master list is emptied, and the device list is
      // treated the same way below. When both sides contain 5, nothing is compared and the root
      // ends up with match true and no children.
      if (masterItems.Exists(n => n.Item2 == "5"))
      {
        masterItems.Clear();
      }

      device.MoveNext();
      XPathNavigator deviceNode = device.Current;
      var deviceItems = new List<Tuple<string, string>>();
      foreach (XPathNavigator child in (XPathNodeIterator)deviceNode.Evaluate("*"))
      {
        deviceItems.Add(TupleCreate(child.Name, child.Value, nodeName));
      }
      if (deviceItems.Exists(n => n.Item2 == "5"))
      {
        deviceItems.Clear();
      }

      // Unlike the array checks, a single verdict is kept for the whole list, and the child
      // elements carry only a master attribute, never match or order.
      bool isMatch = true;
      if (deviceItems.Count >= masterItems.Count)
      {
        int i = 0;
        for (; i < masterItems.Count; i++)
        {
          var deviceItem = deviceItems[i];
          var element = new XElement(deviceItem.Item1, deviceItem.Item2);
          var masterItem = masterItems[i];
          if (!deviceItem.Equals(masterItem))
          {
            isMatch = false;
          }
          element.SetAttributeValue("master", masterItem.Item2);
          nav.AppendChild(element.CreateNavigator());
        }
        for (; i < deviceItems.Count; i++)
        {
          var deviceItem = deviceItems[i];
          var element = new XElement(deviceItem.Item1, deviceItem.Item2);
          // Any length difference makes the verdict false, because each unpaired item on either
          // side clears isMatch.
          isMatch = false;
          nav.AppendChild(element.CreateNavigator());
        }
      }
      else
      {
        int i = 0;
        for (; i < deviceItems.Count; i++)
        {
          var deviceItem = deviceItems[i];
          var element = new XElement(deviceItem.Item1, deviceItem.Item2);
          var masterItem = masterItems[i];
          if (!deviceItem.Equals(masterItem))
          {
            isMatch = false;
          }
          element.SetAttributeValue("master", masterItem.Item2);
          nav.AppendChild(element.CreateNavigator());
        }
        for (; i < masterItems.Count; i++)
        {
          var masterItem = masterItems[i];
          var element = new XElement(masterItem.Item1, "");
          isMatch = false;
          element.SetAttributeValue("master", masterItem.Item2);
          nav.AppendChild(element.CreateNavigator());
        }
      }

      if (isMatch)
      {
        // nav is still positioned on the root element, so the match attribute is created on the
        // root.
        nav.CreateAttribute("", "match", "", "true");
      }
      else
      {
        nav.CreateAttribute("", "match", "", "false");
      }
      // The root itself is returned, so the caller sees the overall match attribute together with
      // the children.
      return nav.Select(".");
    }

    /**
     * 位置を考慮したコンテナの比較
     */
    public static XPathNodeIterator ContainerPosition(XPathNodeIterator master, XPathNodeIterator device)
    {
      XmlDocument doc = new XmlDocument();
      XPathNavigator nav = doc.CreateNavigator();
      master.MoveNext();
      XPathNavigator masterNode = master.Current;
      string nodeName = masterNode.Name;
      // The root is built as an XElement and appended; the navigator then steps into it, as in the
      // array checks.
      var root = new XElement(nodeName);
      nav.AppendChild(root.CreateNavigator());
      nav.MoveToChild(nodeName, "");

      device.MoveNext();
      XPathNavigator deviceNode = device.Current;
      // Containers are paired by position. The counter is 1-based inside the loop, and after the
      // loop it equals the number of device containers.
      int position = 0;

      foreach (XPathNavigator container in (XPathNodeIterator)deviceNode.Evaluate("*"))
      {
        position++;
        var names = new List<string>();
        var containerElement = new XElement(container.Name);
        containerElement.SetAttributeValue("order", "true");

        foreach (XPathNavigator child in (XPathNodeIterator)container.Evaluate("*"))
        {
          var element = new XElement(child.Name, child.Value);
          names.Add(child.Name);
          // The query looks up the same-named child with a rule attribute in the master container
          // at the same position. For the second container and child Name it is
          // *[position()=2]/Name[@rule].
          string xpath = string.Format("*[position()={0}]/{1}[@rule]", position, child.Name);
          // Every branch ends with break, so only the first master rule node is used. If there is
          // none, the element is copied with no master or match attribute.
          foreach (XPathNavigator masterChild in (XPathNodeIterator)masterNode.Evaluate(xpath))
          {
            string rule = masterChild.GetAttribute("rule", "");
            // Front and Rear rules test the device value against the compare attribute, not the
            // master text. With compare ABC, Front matches ABC123 and Rear matches 123ABC. A rule
            // that fails its test gets match false.
            if (rule.StartsWith("Front") || rule.StartsWith("Rear"))
            {
              string compare = masterChild.GetAttribute("compare", "");
              element.SetAttributeValue("master", compare);
              if (rule.StartsWith("Front") && child.Value.StartsWith(compare))
              {
                element.SetAttributeValue("match", true);
                element.SetAttributeValue("part", "front");
                break;
              }
              if (rule.StartsWith("Rear") && child.Value.EndsWith(compare))
              {
                element.SetAttributeValue("match", true);
                element.SetAttributeValue("part", "rear");
                break;
              }
              element.SetAttributeValue("match", false);
              break;
            }
            // Any other rule requires the device value to equal the master node's text exactly.
            if (child.Value == masterChild.Value)
            {
              element.SetAttributeValue("master", masterChild.Value);
              element.SetAttributeValue("match", true);
              break;
            }
            element.SetAttributeValue("master", masterChild.Value);
            element.SetAttributeValue("match", false);
            break;
          }
          containerElement.Add(element);
        }

        // Master rule children with no same-named child in the device container are added as empty
        // elements with match false, so missing settings are still reported.
        string ruleXPath = string.Format("*[position()={0}]/*[@rule]", position);
        foreach (XPathNavigator masterChild in (XPathNodeIterator)masterNode.Evaluate(ruleXPath))
        {
          if (!names.Contains(masterChild.Name))
          {
            var element = new XElement(masterChild.Name, "");
            element.SetAttributeValue("master", masterChild.Value);
            element.SetAttributeValue("match", false);
            containerElement.Add(element);
          }
        }
        nav.AppendChild(containerElement.CreateNavigator());
      }

      // Master containers beyond the device count are emitted with every rule child marked false.
      // With 2 device containers and 4 master containers, this selects master containers 3 and 4.
      string restXPath = string.Format("*[position() > {0}]", position);
      foreach (XPathNavigator masterContainer in (XPathNodeIterator)masterNode.Evaluate(restXPath))
      {
        var containerElement = new XElement(masterContainer.Name);
        containerElement.SetAttributeValue("order", "true");
        foreach (XPathNavigator masterChild in (XPathNodeIterator)masterContainer.Evaluate("*[@rule]"))
        {
          var element = new XElement(masterChild.Name);
          string rule = masterChild.GetAttribute("rule", "");
          // A missing container reports the compare attribute for Front and Rear rules and the
          // node text otherwise, matching the value that a present container would have been
          // tested against.
          if (rule.StartsWith("Front") || rule.StartsWith("Rear"))
          {
            string compare = masterChild.GetAttribute("compare", "");
            element.SetAttributeValue("master", compare);
          }
          else
          {
            element.SetAttributeValue("master", masterChild.Value);
          }
          element.SetAttributeValue("match", false);
          containerElement.Add(element);
        }
        nav.AppendChild(containerElement.CreateNavigator());
      }
      return nav.Select("./*");
    }

    /**
     * 兄弟ノードをキーにした比較
     */
    public static XPathNodeIterator MatchWithSibling(XPathNodeIterator master, XPathNodeIterator device)
    {
      XmlDocument doc = new XmlDocument();
      XPathNavigator nav = doc.CreateNavigator();
      master.MoveNext();
      XPathNavigator masterNode = master.Current;
      string nodeName = masterNode.Name;
      var root = new XElement(nodeName);
      nav.AppendChild(root.CreateNavigator());
      nav.MoveToChild(nodeName, "");

      // Each entry is one master container's list of rule targets plus the sibling key nodes that
      // identify that container.
      var conditions = ReadSiblingConditions(masterNode);

      device.MoveNext();
      XPathNavigator deviceNode = device.Current;

      foreach (XPathNavigator container in (XPathNodeIterator)deviceNode.Evaluate("*"))
      {
        bool notFound = true;
        // A device container takes the first remaining condition whose XPath holds for it, so the
        // order of master containers decides ties.
        for (int i = 0; i < conditions.Count; i++)
        {
          var condition = conditions[i];
          string xpath = MakeXPathCondition(condition);
          // The expression consists only of comparisons and starts-with calls joined by and, so
          // Evaluate yields a boolean. It is evaluated with the device container as the context
          // node.
          bool found = (bool)container.Evaluate(xpath);
          if (found)
          {
            notFound = false;
            var containerElement = new XElement(container.Name);
            containerElement.SetAttributeValue("order", "false");
            foreach (XPathNavigator child in (XPathNodeIterator)container.Evaluate("*"))
            {
              var element = new XElement(child.Name, child.Value);
              // Items with a non-empty third field are the rule targets; items with an empty third
              // field are the sibling keys.
              var target = condition.FirstOrDefault(n => n.Item1 == child.Name && !string.IsNullOrEmpty(n.Item3));
              if (target != null)
              {
                element.SetAttributeValue("master", target.Item2);
                // match is set to true without a further test, because the XPath above already
                // checked every target value together with its keys.
                element.SetAttributeValue("match", "true");
                if (target.Item4.Contains("Front"))
                {
                  element.SetAttributeValue("part", "front");
                }
                else if (target.Item4.Contains("Rear"))
                {
                  element.SetAttributeValue("part", "rear");
                }
              }
              containerElement.Add(element);
            }
            nav.AppendChild(containerElement.CreateNavigator());
            // The condition is consumed so no other device container can claim it. The break right
            // after the removal keeps the shifted indices from being read.
            conditions.RemoveAt(i);
            break;
          }
        }
        // A device container that satisfies no remaining condition is copied as is, with no match
        // or master attributes.
        if (notFound)
        {
          var containerElement = new XElement(container.Name);
          containerElement.SetAttributeValue("order", "false");
          foreach (XPathNavigator child in (XPathNodeIterator)container.Evaluate("*"))
          {
            var element = new XElement(child.Name, child.Value);
            containerElement.Add(element);
          }
          nav.AppendChild(containerElement.CreateNavigator());
        }
      }

      foreach (var condition in conditions)
      {
        // Leftover conditions are tested against all device containers again by wrapping the
        // expression in a predicate.
        string xpath = string.Format("*[{0}]", MakeXPathCondition(condition));
        var found = (XPathNodeIterator)deviceNode.Evaluate(xpath);
        // If some device container still satisfies the condition, even one already claimed by an
        // earlier condition, nothing is emitted for it.
        if (found.Count == 0)
        {
          string containerName = "";
          // The placeholder container takes its name from the first master container, whatever
          // condition is being reported.
          foreach (XPathNavigator masterContainer in (XPathNodeIterator)masterNode.Evaluate("*"))
          {
            containerName = masterContainer.Name;
            break;
          }
          if (!string.IsNullOrEmpty(containerName))
          {
            var containerElement = new XElement(containerName);
            containerElement.SetAttributeValue("order", "false");
            foreach (var item in condition)
            {
              // Only target items are written, each marked short with the expected value in
              // master; the sibling keys are left out here.
              if (!string.IsNullOrEmpty(item.Item3))
              {
                var element = new XElement(item.Item1);
                element.SetAttributeValue("master", item.Item2);
                element.SetAttributeValue("match", "short");
                containerElement.Add(element);
              }
            }
            nav.AppendChild(containerElement.CreateNavigator());
          }
        }
      }
      return nav.Select("./*");
    }

    /**
     * 兄弟ノードをキーにした比較（値も照合する）
     */
    public static XPathNodeIterator MatchWithSibling2(XPathNodeIterator master, XPathNodeIterator device)
    {
      XmlDocument doc = new XmlDocument();
      XPathNavigator nav = doc.CreateNavigator();
      master.MoveNext();
      XPathNavigator masterNode = master.Current;
      string nodeName = masterNode.Name;
      var root = new XElement(nodeName);
      nav.AppendChild(root.CreateNavigator());
      nav.MoveToChild(nodeName, "");

      var conditions = ReadSiblingConditions(masterNode);

      device.MoveNext();
      XPathNavigator deviceNode = device.Current;

      foreach (XPathNavigator container in (XPathNodeIterator)deviceNode.Evaluate("*"))
      {
        bool notFound = true;
        for (int i = 0; i < conditions.Count; i++)
        {
          var condition = conditions[i];
          // MakeXPathCondition2 tests only the sibling keys, so a container is selected by its
          // keys alone and its target values are checked afterwards.
          string xpath = MakeXPathCondition2(condition);
          bool found = (bool)container.Evaluate(xpath);
          if (found)
          {
            notFound = false;
            var containerElement = new XElement(container.Name);
            containerElement.SetAttributeValue("order", "false");
            foreach (XPathNavigator child in (XPathNodeIterator)container.Evaluate("*"))
            {
              var element = new XElement(child.Name, child.Value);
              var target = condition.FirstOrDefault(n => n.Item1 == child.Name && !string.IsNullOrEmpty(n.Item3));
              if (target != null)
              {
                element.SetAttributeValue("master", target.Item2);
                // Front checks a prefix, Rear checks a suffix, and any other rule checks equality
                // against the stored value. With master abc, the device value abcd matches under
                // Front but not under Full.
                if (target.Item4.Contains("Front"))
                {
                  element.SetAttributeValue("part", "front");
                  if (child.Value.StartsWith(target.Item2))
                  {
                    element.SetAttributeValue("match", "true");
                  }
                  else
                  {
                    element.SetAttributeValue("match", "false");
                  }
                }
                else if (target.Item4.Contains("Rear"))
                {
                  element.SetAttributeValue("part", "rear");
                  if (child.Value.EndsWith(target.Item2))
                  {
                    element.SetAttributeValue("match", "true");
                  }
                  else
                  {
                    element.SetAttributeValue("match", "false");
                  }
                }
                else if (target.Item2 == child.Value)
                {
                  element.SetAttributeValue("match", "true");
                }
                else
                {
                  element.SetAttributeValue("match", "false");
                }
              }
              containerElement.Add(element);
            }
            nav.AppendChild(containerElement.CreateNavigator());
            conditions.RemoveAt(i);
            break;
          }
        }
        if (notFound)
        {
          var containerElement = new XElement(container.Name);
          containerElement.SetAttributeValue("order", "false");
          foreach (XPathNavigator child in (XPathNodeIterator)container.Evaluate("*"))
          {
            var element = new XElement(child.Name, child.Value);
            containerElement.Add(element);
          }
          nav.AppendChild(containerElement.CreateNavigator());
        }
      }

      foreach (var condition in conditions)
      {
        // A leftover condition is reported only when no device container carries its key values.
        string xpath = string.Format("*[{0}]", MakeXPathCondition2(condition));
        var found = (XPathNodeIterator)deviceNode.Evaluate(xpath);
        if (found.Count == 0)
        {
          string containerName = "";
          foreach (XPathNavigator masterContainer in (XPathNodeIterator)masterNode.Evaluate("*"))
          {
            containerName = masterContainer.Name;
            break;
          }
          if (!string.IsNullOrEmpty(containerName))
          {
            var containerElement = new XElement(containerName);
            containerElement.SetAttributeValue("order", "false");
            // key ends up as the sibling expression of the last target in the condition.
            // keyIsTarget is true when that expression names the target element itself.
            string key = "";
            bool keyIsTarget = false;
            foreach (var item in condition)
            {
              if (!string.IsNullOrEmpty(item.Item3))
              {
                var element = new XElement(item.Item1);
                element.SetAttributeValue("master", item.Item2);
                element.SetAttributeValue("match", "short");
                containerElement.Add(element);
                key = item.Item3;
                if (key == item.Item1)
                {
                  keyIsTarget = true;
                }
              }
            }
            if (!keyIsTarget)
            {
              // This lookup expects the sibling expression to be the plain name of one of the key
              // items collected for this condition. The key is emitted with its master value so
              // the missing container can be identified.
              string keyValue = condition.Find(n => n.Item1 == key).Item2;
              var keyElement = new XElement(key, keyValue);
              keyElement.SetAttributeValue("master", keyValue);
              containerElement.Add(keyElement);
            }
            nav.AppendChild(containerElement.CreateNavigator());
          }
        }
      }
      return nav.Select("./*");
    }

    /**
     * マスタから兄弟ノード付きの比較条件を読み込む
     */
    private static List<List<Tuple<string, string, string, string>>> ReadSiblingConditions(XPathNavigator masterNode)
    {
      // Each tuple is (element name, expected value, sibling XPath, rule); sibling key items use
      // empty strings for the last two fields.
      var conditions = new List<List<Tuple<string, string, string, string>>>();
      foreach (XPathNavigator container in (XPathNodeIterator)masterNode.Evaluate("*"))
      {
        var condition = new List<Tuple<string, string, string, string>>();
        foreach (XPathNavigator ruleNode in (XPathNodeIterator)container.Evaluate("*[@rule and @sibling]"))
        {
          string sibling = ruleNode.GetAttribute("sibling", "");
          string rule = ruleNode.GetAttribute("rule", "");
          // Rules starting with Full compare against the node's text; all other rules store the
          // compare attribute as the expected value.
          if (rule.StartsWith("Full"))
          {
            condition.Add(Tuple.Create(ruleNode.Name, ruleNode.Value, sibling, rule));
          }
          else
          {
            string compare = ruleNode.GetAttribute("compare", "");
            condition.Add(Tuple.Create(ruleNode.Name, compare, sibling, rule));
          }
          // The sibling attribute is evaluated as an XPath relative to the master container. Each
          // node it selects becomes a key item that carries that node's current value.
          foreach (XPathNavigator siblingNode in (XPathNodeIterator)container.Evaluate(sibling))
          {
            var siblingItem = Tuple.Create(siblingNode.Name, siblingNode.Value, "", "");
            // A key already in the list, as MasterComparer judges it, is not added twice when
            // several targets share the same sibling.
            if (!condition.Contains(siblingItem, new MasterComparer()))
            {
              condition.Add(siblingItem);
            }
          }
        }
        // Containers without any rule-and-sibling child produce no condition and can never be
        // matched or reported short.
        if (condition.Count > 0)
        {
          conditions.Add(condition);
        }
      }
      return conditions;
    }

    private static string MakeXPathCondition(List<Tuple<string, string, string, string>> condition)
    {
      int count = 0;
      StringBuilder sb = new StringBuilder();
      foreach (var item in condition)
      {
        // The post-increment puts " and " before every item except the first.
        if (count++ > 0)
        {
          sb.Append(" and ");
        }
        string rule = item.Item4;
        // Values are written as XPath string literals, so they may contain quotes.
        if (rule.StartsWith("Front"))
        {
          sb.AppendFormat("starts-with({0}, {1})", item.Item1, XPathLiteral(item.Item2));
        }
        else if (rule.StartsWith("Rear"))
        {
          // This tests whether the value is a suffix. For a node holding xxab and the value ab,
          // the start index is 4 - 2 + 1 = 3, so substring returns ab and the test is true.
          sb.AppendFormat("{1} = substring({0}, string-length({0})- string-length({1}) +1)", item.Item1, XPathLiteral(item.Item2));
        }
        else
        {
          // Item names are inserted as raw path steps. If several nodes share the name, the
          // equality holds when any one of them has the value.
          sb.AppendFormat("{0} = {1}", item.Item1, XPathLiteral(item.Item2));
        }
      }
      return sb.ToString();
    }

    private static string MakeXPathCondition2(List<Tuple<string, string, string, string>> condition)
    {
      int count = 0;
      StringBuilder sb = new StringBuilder();
      foreach (var item in condition)
      {
        // Target items carry a non-empty sibling field and are skipped, so the expression is built
        // from the key items only.
        string sibling = item.Item3;
        if (string.IsNullOrEmpty(sibling))
        {
          if (count++ > 0)
          {
            sb.Append(" and ");
          }
          sb.AppendFormat("{0} = {1}", item.Item1, XPathLiteral(item.Item2));
        }
      }
      return sb.ToString();
    }

    /**
     * 値をXPathの文字列リテラルにする（'を含む値はconcatでつなぐ）
     */
    private static string XPathLiteral(string value)
    {
      // A value without an apostrophe is simply wrapped in single quotes. For the value it's, the
      // result is concat('it', "'", 's').
      if (!value.Contains('\''))
      {
        return "'" + value + "'";
      }
      return "concat('" + value.Replace("'", "', \"'\", '") + "')";
    }

    private static void SetAttribute(XPathNavigator navi, string name, string value)
    {
      // The attribute goes on the first child of navi. In both branches navi ends up back on its
      // starting node: one step up from the attribute and one from the child, or a single step up
      // from the child after CreateAttribute.
      navi.MoveToFirstChild();
      if (navi.MoveToAttribute(name, ""))
      {
        navi.SetValue(value);
        navi.MoveToParent();
      }
      else
      {
        navi.CreateAttribute("", name, "", value);
      }
      navi.MoveToParent();
    }

    /**
     * キーボード名を正規化して比較用の組を作成する
     */
    private static Tuple<string, string> TupleCreate(string name, string value, string nodeName)
    {
      string normalized = value;
      // Normalization applies only inside AppleKeyboards, and only to values with no @ part. The
      // four listed short names are replaced by fixed full forms; every other value is returned
      // unchanged.
      if (nodeName == "AppleKeyboards" && !value.Contains('@'))
      {
        if (value == "ja_JP-Kana")
        {
          normalized = "ja_JP-Kana@sw=Kana;hw=US";
        }
        else if (value == "ja_JP-Romaji")
        {
          normalized = "ja_JP-Romaji@sw=QWERTY-Japanese;hw=US";
        }
        else if (value == "emoji")
        {
          normalized = "emoji@sw=Emoji";
        }
        else if (value == "en_US")
        {
          normalized = "en_US@hw=US;sw=QWERTY";
        }
        else
        {
          normalized = value;
        }
      }
      return Tuple.Create(name, normalized);
    }
  }
}
