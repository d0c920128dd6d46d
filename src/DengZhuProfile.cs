/*
 * A Profile subclass that adds no members of its own.
 */
using UnityEngine;

public class DengZhuProfile : Profile
{
}
