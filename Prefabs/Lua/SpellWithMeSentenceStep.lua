-- Spell with me (a sentence): the card shows the sentence and the blocks hold its words, hidden;
-- the options show the same words out of order. A tapped word goes to the first empty block and
-- shows there when it is that block's word; a spelt sentence moves on.
local picked, block -- the option last tapped and the block its word went to

function Init()
    WireOptions(function(tapped, word)
        picked, block = tapped, nil
        for j = self.letterBlocks.Length - 1, 0, -1 do
            local b = self.letterBlocks[j]
            if b.gameObject.activeSelf and not b.Isfill then
                block = b
            end
        end
        self:ReceiveAnswer(tapped, word, block)
    end)
end

function IntoScene()
    local words = self.LetterSplit
    for i = 0, self.letterBlocks.Length - 1 do
        local b = self.letterBlocks[i]
        b.gameObject:SetActive(i < words.Length)
        b:Setletter("")
        if i < words.Length then
            b.Letter = words[i]
        end
    end
    for i = 0, self.optionButtons.Length - 1 do
        local option = self.optionButtons[i]
        option.gameObject:SetActive(i < words.Length)
        if i < words.Length then
            option:SetLetter(words[(i + 1) % words.Length])
        end
    end
    OpenGuide()
end

function LetterResult(right)
    if right then
        block:Setletter(block.Letter)
        picked.gameObject:SetActive(false)
    end
end

function WordResult(right)
    self:SwitchReady()
end
