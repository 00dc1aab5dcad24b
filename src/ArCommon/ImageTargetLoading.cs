/*
 * An image-target behaviour that also carries its target entity, code and button list.
 */
using System;
using System.Collections.Generic;
using EasyAR;

namespace ArCommon
{
    public class ImageTargetLoading : ImageTargetBehaviour
    {
        public TargetEntity targetEntity;
        public String code;
        public List<BtnEntity> Btns;
    }
}
