#pragma warning disable 1591

using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.c4.utilities
{
	/// <summary> 
	/// A basic implementation of <code>lornevia.c4.CustomRule</code>.
	/// </summary>
	[JavaInterfaces("1;lornevia/c4/CustomRule;")]
	public class CustomRule : lornevia.c4.CustomRule
	{
		
		private readonly CompletedResult voidResult;
		private AsyncResult name;
		private AsyncResult rule;
		private AsyncResult productIdentifier;
		
		private int hash;
		
		/// <summary> 
		/// Constructs a new rule that has not been configured yet.
		/// </summary>
		public CustomRule() : base()
		{
			this.voidResult = new CompletedResult(this, null);
			this.name = null;
			this.rule = null;
			this.productIdentifier = null;
			this.hash = 0;
		}
		
		/// <summary> 
		/// Returns an instance of <code>lornevia.c4.AsyncResult</code> whose state will
		/// be null when it succeeds.
		/// </summary>
		/// <param name="name">The name of the rule.
		/// </param>
		/// <param name="rule">The rule string.
		/// </param>
		/// <param name="productIdentifier">The product identifier.
		/// </param>
		public virtual AsyncResult configure(System.String name, System.String rule, System.String productIdentifier)
		{
			// All three arguments are validated before any field is set, so a rejected call leaves
			// the earlier configuration in place.
			if (name == null || System.String.Compare(name.Trim(), "") == 0)
			{
				throw new java.lang.IllegalArgumentException("Rule name must be non-null, non-empty.");
			}
			if (rule == null || System.String.Compare(rule.Trim(), "") == 0)
			{
				throw new java.lang.IllegalArgumentException("Rule string must be non-null, non-empty.");
			}
			if (productIdentifier == null || System.String.Compare(productIdentifier.Trim(), "") == 0)
			{
				throw new java.lang.IllegalArgumentException("Product identifier must be non-null, non-empty.");
			}
			
			this.name = new CompletedResult(this, name);
			this.rule = new CompletedResult(this, rule);
			this.productIdentifier = new CompletedResult(this, productIdentifier);
			// The hash comes from the concatenated values. Rules that are equal under Equals have
			// equal concatenations, which keeps GetHashCode consistent with Equals.
			this.hash = StringImpl.hashCode(System.String.Concat(name, rule, productIdentifier));
			
			// The same completed result, with state null, is returned by every successful
			// configure call.
			return voidResult;
		}
		
		/// <summary> 
		/// Returns an instance of <code>lornevia.c4.AsyncResult</code> that will
		/// complete with the name of this rule.
		/// </summary>
		public virtual AsyncResult getName()
		{
			// Before configure has been called, this is null, as are the other two getters.
			return name;
		}
		
		/// <summary> 
		/// Returns an instance of <code>lornevia.c4.AsyncResult</code> that will
		/// complete with the rule string used to create this rule.
		/// </summary>
		public virtual AsyncResult getRule()
		{
			return rule;
		}
		
		/// <summary> 
		/// Returns an instance of <code>lornevia.c4.AsyncResult</code> that will
		/// complete with the product identifier used to create this rule.
		/// </summary>
		public virtual AsyncResult getProductIdentifier()
		{
			return productIdentifier;
		}
		
		/// <seealso cref="java.lang.Object.equals(java.lang.Object)">
		/// </seealso>
		public override bool Equals(System.Object o)
		{
			// Two rules are equal when their rule string, product identifier and name states are
			// all equal.
			return o is CustomRule && (this.rule.getState().Equals(((CustomRule) o).rule.getState())) && (this.productIdentifier.getState().Equals(((CustomRule) o).productIdentifier.getState())) && (this.name.getState().Equals(((CustomRule) o).name.getState()));
		}
		
		/// <seealso cref="java.lang.Object.hashCode()">
		/// </seealso>
		public override int GetHashCode()
		{
			return this.hash;
		}
	}
}
