/*
 * Adapts the jaxen-based XPath expression base to the data model. An expression is built either
 * from an entity's namespace manager or from an existing XPath context. Each navigator request
 * creates a new XPathEngine over the expression. Results and context nodes that arrive as
 * DataNavigator wrappers are unwrapped to their data entities, so callers get entities rather than
 * navigators.
 */
namespace lornevia.data.model
{
   using System;
   using System.Collections;
   using System.Runtime.CompilerServices;
   using org.jaxen;
   using XPathContext = lornevia.xml.xpath.XPathContext;

   /// <summary>
   /// Implementation of abstract xpath engine.
   /// </summary>
   public sealed partial class XPathEngine : DefaultNavigator
   {
      private sealed class ExpressionImpl : XPathContext.Expression
      {
         //--<constructeur switch>-------------

         public ExpressionImpl(System.String xpath, DataEntity entity)
            : base(xpath, entity.infospace().getNamespaceManager())
         {
         }

         public ExpressionImpl(System.String xpath, XPathContext context)
            : base(xpath, context)
         {
         }

         protected override Navigator navigator(XPathContext.Expression expr)
         {
            return new XPathEngine(expr);
         }

         protected internal override Object convert(Object o)
         {
            if (o is DataNavigator)
            {
               return ((DataNavigator)o).dataEntity();
            }
            if (o is java.util.List)
            {
               java.util.List list = (java.util.List)o;
               for (int i = 0; i < list.size(); i++)
               {
                  Object val = list.get(i);
                  if (val is DataNavigator)
                  {
                     // The list is copied only at the first navigator found, so the caller's list
                     // stays unchanged; for [a, nav1, nav2] the copy is made at index 1, and both
                     // navigators are replaced in that copy.
                     if ((Object)list == o)
                     {
                        list = new java.util.ArrayList(list);
                     }
                     list.set(i, ((DataNavigator)val).dataEntity());
                  }
               }
               return list;
            }
            return o;
         }

         /// <summary>
         /// Unwraps a navigator node so that the base context is built on the data entity itself.
         /// </summary>
         protected override org.jaxen.Context context(Object node)
         {
            if (node is DataNavigator)
            {
               node = ((DataNavigator)node).dataEntity();
            }
            return base.context(node);
         }
      }
   }
}
