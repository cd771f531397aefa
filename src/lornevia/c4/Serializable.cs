/*
 * Turns an object into a signed byte array and restores its state from one.
 */
namespace lornevia.c4
{
	using System;
	
	public interface Serializable
	{
		sbyte[] serialize();
		
		void  deserialize(sbyte[] bytes);
	}
} 
